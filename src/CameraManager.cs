/*
 * Exposes the free-look camera's orbit. Awake takes the brain from the first child and the
 * free-look rig from the second, so child order matters. Rotation is blocked by clearing both
 * axes' input names and restored by naming Mouse X and Mouse Y again; the axis values can still be
 * read or set directly.
 */
using Cinemachine;
using UnityEngine;

public class CameraManager : Singleton<CameraManager>
{
    private CinemachineBrain camera_Brain;
    private CinemachineFreeLook camera_Freelook;

    protected override void Awake()
    {
        base.Awake();

        camera_Brain = transform.GetChild(0).GetComponent<CinemachineBrain>();
        camera_Freelook = transform.GetChild(1).GetComponent<CinemachineFreeLook>();
    }

    private bool rotationDisabled;
    public void SetRotationDisabled(bool disabled)
    {
        rotationDisabled = disabled;

        if (disabled)
        {
            camera_Freelook.m_YAxis.m_InputAxisName = "";
            camera_Freelook.m_XAxis.m_InputAxisName = "";
        }
        else
        {
            camera_Freelook.m_YAxis.m_InputAxisName = "Mouse Y";
            camera_Freelook.m_XAxis.m_InputAxisName = "Mouse X";
        }
    }
    public float Y_Axis_Value
    {
        get => camera_Freelook.m_YAxis.Value;
        set { camera_Freelook.m_YAxis.Value = value; }
    }
    public float X_Axis_Value
    {
        get => camera_Freelook.m_XAxis.Value;
        set { camera_Freelook.m_XAxis.Value = value; }
    }
}
