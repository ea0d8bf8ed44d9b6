/*
 * Declares an empty achievement class with no fields or methods.
 */
using UnityEngine;

public class BribetiaAchievementObject {

}
