/*
 * Each frame eases the camera toward a pose behind the target at a fixed distance and set height,
 * facing the target's yaw. The lerp factor ramps from zero to timeComplete and then wraps.
 */
using UnityEngine;

public class FollowCamera : MonoBehaviour
{
    public Transform target;
    public float keepDistance = 1.2f;
    public float fixCamaraHeight = 1.2f;

    private float curCameraHeight = 1.2f;

    public float timeComplete = 1.0f;

    private Quaternion LookDownRotation;
    private float time;
    private Vector3 endPos, newPos;
    private Quaternion endRotate, newRotate;

    private void Awake()
    {
        LookDownRotation = transform.rotation;
    }

    // Update is called once per frame
    void Update()
    {
        // 补间动画算法
        time += Time.deltaTime;
        // The target must be assigned before the first Update, because both calculations read its
        // transform unconditionally.
        endPos = CalcFollowPosition();
        endRotate = CalcFollowRotation();
        // Lerp clamps t to 0..1, so with timeComplete 1 the step grows from near zero to a full
        // snap onto the goal, then restarts small after the wrap.
        newPos = Vector3.Lerp(transform.position, endPos, time);
        newRotate = Quaternion.Lerp(transform.rotation, endRotate, time);

        transform.position = newPos;
        transform.rotation = newRotate;

        if(time >= timeComplete)
        {
            time -= timeComplete;
        }
    }

    float CalcHorizontalVec()
    {
        return Vector3.Distance(new Vector3(target.position.x, target.position.y, transform.position.z), transform.position);
    }

    // 计算相机位置
    Vector3 CalcFollowPosition()
    {
        float radians = Mathf.Deg2Rad * target.rotation.eulerAngles.y;
        // The offset points against the target's facing: yaw 90 and keepDistance 1.2 give x -1.2
        // and z 0, which puts the camera 1.2 units on the target's -x side.
        float x = -Mathf.Sin(radians) * keepDistance;
        float z = -Mathf.Cos(radians) * keepDistance;

        // Once the target is at or above fixCamaraHeight, the height jumps to a fixed 1.75.
        if(target.position.y >= fixCamaraHeight)
        {
            curCameraHeight = 1.75f;
        }
        else
        {
            curCameraHeight = fixCamaraHeight;
        }

        return new Vector3(target.position.x + x, curCameraHeight, target.position.z + z);
    }

    // 计算相机角度
    Quaternion CalcFollowRotation()
    {
        return Quaternion.Euler(transform.rotation.eulerAngles.x, target.rotation.eulerAngles.y, transform.rotation.eulerAngles.z);
    }

    /// <summary>
    /// 修改跟随对象
    /// </summary>
    public void SetTarget(Transform tar)
    {
        target = tar;
    }

}
