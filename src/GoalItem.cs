/*
 * References to the sprite and three text labels of one goal entry.
 */
using UnityEngine;

public class GoalItem : MonoBehaviour
{
	public tk2dBaseSprite SpriteObtained;
	public tk2dTextMesh LabelGoalDescription;
	public tk2dTextMesh LabelGoalReward;
	public tk2dTextMesh LabelGoalProgress;
}
