/*
 * Builds the player's car at Start from MainManager's car index. It loads the model, links its
 * wheel meshes to two axles, and moves wheel colliders, Car_Collider parts and three cameras to
 * positions from Consts tables. SetButton must be called before driving, since FixedUpdate does
 * nothing until then. Each physics step reads the gear, handle and brake/accel buttons, applies
 * steer, motor and brake torque, and copies wheel poses to the meshes. Non-bump collisions add a
 * crash, followed by an immunity countdown.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// One axle: wheel colliders plus visible meshes. Motor and steering choose which forces apply;
/// reverseTurn negates this axle's steer angle.
/// </summary>
[System.Serializable]
public class WheelInfo
{
    public WheelCollider leftWheel;
    public GameObject leftWheelMesh;
    public WheelCollider rightWheel;
    public GameObject rightWheelMesh;
    public bool motor;
    public bool steering;
    public bool reverseTurn;
}
public class PlayerController : MonoBehaviour
{
    /// <summary>
    /// Start fills meshes for entries 0 (front) and 1 (rear), so the list needs at least two
    /// entries.
    /// </summary>
    public List<WheelInfo> truck_Infos; // the information about each individual axle
    public float maxMotorTorque = 150f; // maximum torque the motor can apply to wheel
    public float maxBreakTorque = 750f;
    private float maxSteeringAngle = 40f; // maximum steer angle the wheel can have
    GearButton gearButton;
    HandleButton handleButton;
    BreakAccelButton breakAccelButton;
    /// <summary>
    /// After a crash this counts down by the car's speed on each motor axle every step. While it is
    /// positive, collisions add no crash.
    /// </summary>
    private float crashImmunDistance;
    private Material _normalMaterial;
    private Material _breakMaterial;
    public void Awake()
    {
        
    }
    public void Start()
    {
        string selectedCar = Consts.MetaInfo.playerCarList[MonoSingleton<MainManager>.Instance.GetCarIndex()];
        // The model goes under the first child and must have children named Wheel_Front_L/R and
        // Wheel_Rear_L/R.
        GameObject tmpObj = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/InGame/Object/" + selectedCar), transform.GetChild(0));
        _normalMaterial = Resources.Load<Material>("Materials/Cars_Mobile");
        _breakMaterial = Resources.Load<Material>("Materials/Cars_Mobile_Break");
        truck_Infos[0].leftWheelMesh = tmpObj.transform.Find("Wheel_Front_L").gameObject;
        truck_Infos[0].rightWheelMesh = tmpObj.transform.Find("Wheel_Front_R").gameObject;
        truck_Infos[1].leftWheelMesh = tmpObj.transform.Find("Wheel_Rear_L").gameObject;
        truck_Infos[1].rightWheelMesh = tmpObj.transform.Find("Wheel_Rear_R").gameObject;
        if (transform.GetChild(0).Find("Wheel Colliders") != null)
        {
            GameObject tmpWheelCollider = transform.GetChild(0).Find("Wheel Colliders").gameObject;
            tmpWheelCollider.transform.Find("Wheel_Front_L").transform.position = tmpObj.transform.Find("Wheel_Front_L").transform.position;
            tmpWheelCollider.transform.Find("Wheel_Front_R").transform.position = tmpObj.transform.Find("Wheel_Front_R").transform.position;
            tmpWheelCollider.transform.Find("Wheel_Rear_L").transform.position = tmpObj.transform.Find("Wheel_Rear_L").transform.position;
            tmpWheelCollider.transform.Find("Wheel_Rear_R").transform.position = tmpObj.transform.Find("Wheel_Rear_R").transform.position;
        }
        tmpObj.layer = LayerMask.NameToLayer("Player");
        // Only direct children get the Player layer; deeper descendants keep theirs.
        foreach(Transform child in tmpObj.transform)
        {
            child.gameObject.layer = LayerMask.NameToLayer("Player");
        }
        if (transform.GetChild(0).Find("Car_Collider") != null)
        {
            Transform tmpCarAreaList = transform.GetChild(0).Find("Car_Collider");
            for (int j = 0; j < tmpCarAreaList.childCount; j++)
            {
                // Table row is the car index and column is the part's child index.
                tmpCarAreaList.GetChild(j).transform.localPosition = Consts.MetaInfo.playerCarAreaList[MonoSingleton<MainManager>.Instance.GetCarIndex(), j];
            }
        }
        if (transform.GetChild(0).Find("CameraRoot") != null)
        {
            List<string> targetList = new List<string>() { "LeftCamera", "RightCamera", "BackCamera" };
            Transform tmpCarCameraList = transform.GetChild(0).Find("CameraRoot");
            for (int j = 0; j < targetList.Count; j++)
            {
                // Each camera j uses column 2j for position and 2j+1 for angles; for example,
                // BackCamera (j=2) uses columns 4 and 5.
                tmpCarCameraList.Find(targetList[j]).localPosition = Consts.MetaInfo.playerCarCameraList[MonoSingleton<MainManager>.Instance.GetCarIndex(), j*2];
                tmpCarCameraList.Find(targetList[j]).localEulerAngles = Consts.MetaInfo.playerCarCameraList[MonoSingleton<MainManager>.Instance.GetCarIndex(), j * 2+1];
            }
        }

        // Puts the centre of mass one unit below the body's origin in local space.
        GetComponent<Rigidbody>().centerOfMass = Vector3.down;
    }
    public void SetButton() {
        gearButton = GameObject.Find("btnGear").GetComponent<GearButton>();
        handleButton = GameObject.Find("btnHand").GetComponent<HandleButton>();
        breakAccelButton = GameObject.Find("btnBreakAccel").GetComponent<BreakAccelButton>();
    }



    /// <summary>
    /// GetWorldPose returns the simulated wheel position and rotation, so the meshes follow
    /// suspension travel, steering and spin.
    /// </summary>
    public void VisualizeWheel(WheelInfo wheelPair)
    {
        Quaternion q;
        Vector3 p;
        wheelPair.leftWheel.GetWorldPose(out p, out q);
        wheelPair.leftWheelMesh.transform.position = p;
        wheelPair.leftWheelMesh.transform.rotation = q;

        wheelPair.rightWheel.GetWorldPose(out p, out q);
        wheelPair.rightWheelMesh.transform.position = p;
        wheelPair.rightWheelMesh.transform.rotation = q;
    }
    public void FixedUpdate()
    {
        // gearButton is set only by SetButton, so the car stays inert until that call.
        if(gearButton == null)
        {
            return;
        }
        float motor;
        float breakValue = 0;
        bool isAccel = breakAccelButton.GetCursor() == 1;
        bool isBreak = breakAccelButton.GetCursor() == 2;
        int cursor = gearButton.GetCursor();
        // Handle angle 540 maps to the 40 degree maximum, with the sign flipped; for example, 270
        // gives -20 degrees.
        float steering = handleButton.GetAngle() * maxSteeringAngle / 540 * -1;
        bool isBack = cursor == 2;
        if (isBreak)
        {
            // Swaps the material on the first child's fourth child while the brake cursor is 2.
            transform.GetChild(0).GetChild(3).GetComponent<Renderer>().material = _breakMaterial;
        }
        else
        {
            transform.GetChild(0).GetChild(3).GetComponent<Renderer>().material = _normalMaterial;
        }
        // Brake cursor 2, or gear cursor 3 or 1, applies full brake torque (750) with no drive.
        // Accel gives 150; otherwise the car creeps at 15. Gear 2 negates the torque, e.g. -15 in
        // reverse.
        if ( isBreak || cursor == 3 || cursor == 1)
        {
            breakValue = maxBreakTorque;
            motor = 0;
        }
        else if (isAccel)
        {
            motor = maxMotorTorque;
        }
        else
        {
            motor = maxMotorTorque /10;
        }
        if (isBack)
        {
            motor = motor * -1;
        }
        foreach ( WheelInfo  wheelPair in truck_Infos)
        {
            if (wheelPair.steering)
            {
                float angleValue = (wheelPair.reverseTurn ? -1 : 1) * steering;
                wheelPair.rightWheel.steerAngle = angleValue;
                wheelPair.leftWheel.steerAngle = angleValue;
            }
            if (wheelPair.motor)
            {
                wheelPair.leftWheel.motorTorque = motor;
                wheelPair.rightWheel.motorTorque = motor;
                // Passes speed times toZeroHandleValue to the handle once per motor axle per step.
                handleButton.SetToZeroVelocity(wheelPair.leftWheel.attachedRigidbody.velocity.magnitude * Consts.MetaInfo.toZeroHandleValue);
                if(crashImmunDistance > 0)
                {
                    // For example, an immunity of 50 at speed 5 with one motor axle lasts 10
                    // physics steps.
                    crashImmunDistance -= wheelPair.leftWheel.attachedRigidbody.velocity.magnitude;
                }
            }
            wheelPair.leftWheel.brakeTorque = breakValue;
            wheelPair.rightWheel.brakeTorque = breakValue;
            VisualizeWheel(wheelPair);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        
    }
    private void OnTriggerStay(Collider other)
    {
        
    }
    private void OnTriggerExit(Collider other)
    {
        
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Any object whose name contains Object_Bump never counts as a crash.
        if (collision.gameObject.name.Contains("Object_Bump"))
        {
            return;
        }
        if (crashImmunDistance <= 0)
        {
            Camera cam = GameObject.Find("MainCamera").GetComponent<Camera>();
            // The first contact point is where the crash is reported.
            GameObject.Find("GameView").GetComponent<GameView>().AddCrashCount(collision.contacts[0].point);
            crashImmunDistance = Consts.MetaInfo.crashImmunDistance;
        }
    }
    private void OnCollisionStay(Collision collision)
    {
    }
    private void OnCollisionExit(Collision collision)
    {

    }
}
