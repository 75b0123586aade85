/*
 * Declares a ModuleFinishLine_Ex subtype that adds no members.
 */
using UnityEngine;

public class ModulePracticeMode : ModuleFinishLine_Ex {
}
