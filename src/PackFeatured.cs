/*
 * Holds the parent transform for items and a tk2d scrollable area.
 */
using UnityEngine;

public class PackFeatured : NorvitiaMonoBehaviour
{
    public Transform TransformItems;
    public tk2dUIScrollableArea ScrollableArea;
}
