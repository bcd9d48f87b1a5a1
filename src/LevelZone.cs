using UnityEngine;

// Marks a part of the level: ParallaxLayers under it scroll relative to its origin and scale.
public class LevelZone : MonoBehaviour
{
}
