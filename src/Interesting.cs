/*
 * Declares an empty class named Interesting with no members.
 */
using UnityEngine;

public class Interesting
{
	
}
