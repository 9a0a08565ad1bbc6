/*
 * Adds nothing to DialogBase; its entering and leaving are inherited unchanged.
 */
using UnityEngine;

public class DialogAideOver : DialogBase 
{
	
}
