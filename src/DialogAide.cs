/*
 * Declares a dialog type that adds no members to DialogBase.
 */
using UnityEngine;

public class DialogAide : DialogBase 
{
}
