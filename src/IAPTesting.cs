/*
 * Unity component that imports Unibill but defines no members or behaviour.
 */
using UnityEngine;
using Unibill;

public class IAPTesting : MonoBehaviour {

}
