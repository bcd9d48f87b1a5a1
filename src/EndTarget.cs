/*
 * Inspector-tuned jump and hover distances, hover height offset and boost effect for an end
 * target.
 */
using UnityEngine;

public class EndTarget : MonoBehaviour
{
    public float distToJump = 4.0f;
    public float distHover = 3.0f;
    public float hoverOffsetY = 1.0f;
    
    public ParticleExtras boostFX;
}
