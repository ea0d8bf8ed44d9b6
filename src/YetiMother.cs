/*
 * Scene component with two string arrays; the Android manager's Initialize joins childNames.
 */
using UnityEngine;

public class YetiMother : MonoBehaviour {

public string[] childNames;
public string[] attacks;

}
