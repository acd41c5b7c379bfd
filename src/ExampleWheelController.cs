/*
 * Up and down arrows apply torque around the body's local X axis. Each frame, the negated X
 * angular velocity is divided by 100, clamped to ±0.25 and written to a shader float on the
 * optional renderer.
 */
using UnityEngine;

public class ExampleWheelController : MonoBehaviour
{
    public float acceleration;
    public Renderer motionVectorRenderer;

    private Rigidbody m_Rigidbody;

    static class Uniforms
    {
        /// <summary>
        /// The shader property id is looked up once and reused, instead of passing the name string
        /// every frame.
        /// </summary>
        internal static readonly int _MotionAmount = Shader.PropertyToID("_MotionAmount");
    }

    void Start()
    {
        m_Rigidbody = GetComponent<Rigidbody>();
        // Raises Unity's default cap of 7 rad/s to 100, the same value the motion amount is
        // divided by.
        m_Rigidbody.maxAngularVelocity = 100;
    }

    void Update()
    {
        if (Input.GetKey(KeyCode.UpArrow))
        {
            m_Rigidbody.AddRelativeTorque(new Vector3(-1 * acceleration, 0, 0), ForceMode.Acceleration);
        }
        else if (Input.GetKey(KeyCode.DownArrow))
        {
            m_Rigidbody.AddRelativeTorque(new Vector3(1 * acceleration, 0, 0), ForceMode.Acceleration);
        }

        Vector3 angularVelocity = m_Rigidbody.angularVelocity;

        // For example, -30 rad/s around X gives 0.3, which the clamp below reduces to 0.25.
        float motionVectorMagnitude = (0.0f - angularVelocity.x) / 100;

        if (motionVectorRenderer)
        {
            motionVectorRenderer.material.SetFloat(Uniforms._MotionAmount, Mathf.Clamp(motionVectorMagnitude, -0.25f, 0.25f));
        }
    }
}
