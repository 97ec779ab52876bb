// Plain stand-in for Cinemachine's brain, FreeLook camera and impulse source: not the library.
// The FreeLook only turns its two axes from input; impulses are counted, not felt.
using UnityEngine;

namespace Cinemachine
{
    public sealed class CinemachineBrain : MonoBehaviour
    {
    }

    public struct AxisState
    {
        public float Value;
        // Empty: the axis takes no input.
        public string m_InputAxisName;
    }

    public sealed class CinemachineFreeLook : MonoBehaviour
    {
        public AxisState m_XAxis;
        public AxisState m_YAxis;

        /// <summary>
        /// Adds each named axis's input; X wraps into 0..360, Y is clamped to 0..1.
        /// </summary>
        internal static void StepAll()
        {
            foreach (CinemachineFreeLook freeLook in Host.Running<CinemachineFreeLook>())
            {
                if (!string.IsNullOrEmpty(freeLook.m_XAxis.m_InputAxisName))
                    freeLook.m_XAxis.Value += Input.GetAxis(freeLook.m_XAxis.m_InputAxisName);
                if (!string.IsNullOrEmpty(freeLook.m_YAxis.m_InputAxisName))
                    freeLook.m_YAxis.Value += Input.GetAxis(freeLook.m_YAxis.m_InputAxisName);
                freeLook.m_XAxis.Value %= 360;
                if (freeLook.m_XAxis.Value < 0)
                    freeLook.m_XAxis.Value += 360;
                if (freeLook.m_XAxis.Value >= 360)
                    freeLook.m_XAxis.Value = 0;
                freeLook.m_YAxis.Value = Mathf.Clamp(freeLook.m_YAxis.Value, 0, 1);
            }
        }
    }

    public sealed class CinemachineImpulseSource : MonoBehaviour
    {
        /// <summary>
        /// Host-side: the impulses since the host last reset it.
        /// </summary>
        public static int impulseCount;

        public void GenerateImpulse()
        {
            impulseCount++;
        }
    }
}
