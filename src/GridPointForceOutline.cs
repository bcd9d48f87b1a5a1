/*
 * Supplies a fixed outline sprite that replaces the edge-based outline choice.
 */
using UnityEngine;

public class GridPointForceOutline : MonoBehaviour
{
    public Sprite outlineSprite;
}
