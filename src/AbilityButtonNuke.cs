/*
 * A subclass of AbilityButton that adds nothing and behaves exactly like it.
 */
using UnityEngine;

public class AbilityButtonNuke : AbilityButton
{		
}
