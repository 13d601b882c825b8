/*
 * Each frame raises _Angle on both sprite materials, sp2 six times faster than sp1; the speed
 * follows the frame rate.
 */
using UnityEngine;

public class TestFillShader : MonoBehaviour
{
    public SpriteRenderer sp1;
    public SpriteRenderer sp2;
    public float p1;
    public float p2;
    void Start()
    {
    }

    void Update()
    {
        p1 += 0.2f;
        sp1.material.SetFloat("_Angle", p1);
        p2 += 1.2f;
        sp2.material.SetFloat("_Angle", p2);
    }
}
