/*
 * A parking slot that counts the car's Car_Collider parts inside its trigger. Once four or more
 * are inside, and the car faces along the slot when direction matters, a non-rotating slot
 * switches its meshes to the end material and reports to GameView. While parked with the gear
 * cursor at 3, a rotating slot spins itself and the car about its centre with a sound. A
 * non-rotating slot instead detaches, plays a sound and destroys itself. Start needs objects named
 * "Player" and "btnGear".
 */
using UnityEngine;

public class ParkingArea : MonoBehaviour
{
    /// <summary>
    /// When true, the car must face within 90 degrees of this slot's forward. For non-rotating
    /// slots it also sets whether the first child is active.
    /// </summary>
    public bool _isDirection = true;
    public bool _isRotate = true;
    private Material _normalMaterial;
    private Material _endMaterial;
    /// <summary>
    /// Number of Car_Collider parts now inside. It goes up on enter and down on exit, so it only
    /// stays right if every enter has a matching exit.
    /// </summary>
    private int triggerEnterCount;
    private GameObject targetobject;
    private GearButton gearButton;
    private bool isClear;
    // Start is called before the first frame update
    void Start()
    {
        // The angle test uses the first child of "Player", not the Player object itself.
        targetobject = GameObject.Find("Player").transform.GetChild(0).gameObject;
        gearButton = GameObject.Find("btnGear").GetComponent<GearButton>();
        if (_normalMaterial == null)
        {
            _normalMaterial = Resources.Load<Material>("Materials/Line_Y");
        }
        if (_endMaterial == null)
        {
            _endMaterial = Resources.Load<Material>("Materials/Line_G");
        }
        // Only non-rotating slots toggle the first child; rotating slots leave it as placed.
        if (!_isRotate)
        {
            transform.GetChild(0).gameObject.SetActive(_isDirection);
        }
        SetMeterialColor();
    }

    // Update is called once per frame
    void Update()
    {
        // Checked every frame, so the spin and the RefreshMission call repeat for as long as both
        // conditions hold.
        if (gearButton.GetCursor() == 3 && targetInCollider())
        {
            if (_isRotate)
            {
                // Both turn 10 degrees per second about the same vertical axis through the slot,
                // so the car keeps its pose relative to the slot.
                transform.RotateAround(transform.position, Vector3.up, Time.deltaTime * 10);
                targetobject.transform.RotateAround(transform.position, Vector3.up, Time.deltaTime * 10);
                // Restarted only when not already playing, so the sound loops without stacking
                // copies.
                if (!MonoSingleton<AudioManager>.Instance.IsPlayingSFX("Sounds/SFX/Sn4"))
                {
                    MonoSingleton<AudioManager>.Instance.PlaySFX("Sounds/SFX/Sn4");
                }
            }
            else
            {
                transform.parent = transform.parent.parent;
                MonoSingleton<AudioManager>.Instance.PlaySFX("Sounds/SFX/Sn9");
                Destroy(transform.gameObject);
            }
            GameObject.Find("GameView").GetComponent<GameView>().RefreshMission(false, true);
        }
    }
    /// <summary>
    /// Only non-rotating slots recolour. It walks the direct children and, for a child without a
    /// MeshRenderer, that child's own children; meshes deeper than that keep their material.
    /// </summary>
    private void SetMeterialColor()
    {
        
        if (targetInCollider())
        {
            if (!_isRotate)
            {
                for (int i = 0; i < transform.childCount; i++)
                {
                    if (transform.GetChild(i).GetComponent<MeshRenderer>() != null)
                    {
                        transform.GetChild(i).GetComponent<MeshRenderer>().material = _endMaterial;
                    }
                    else
                    {
                        for (int j = 0; j < transform.GetChild(i).childCount; j++)
                        {
                            if (transform.GetChild(i).GetChild(j).GetComponent<MeshRenderer>() != null)
                            {
                                transform.GetChild(i).GetChild(j).GetComponent<MeshRenderer>().material = _endMaterial;
                            }
                        }
                    }
                }
            }
        }
        else
        {
            if (!_isRotate)
            {
                for (int i = 0; i < transform.childCount; i++)
                {
                    if (transform.GetChild(i).GetComponent<MeshRenderer>() != null)
                    {
                        transform.GetChild(i).GetComponent<MeshRenderer>().material = _normalMaterial;
                    }
                    else
                    {
                        for (int j = 0; j < transform.GetChild(i).childCount; j++)
                        {
                            if (transform.GetChild(i).GetChild(j).GetComponent<MeshRenderer>() != null)
                            {
                                transform.GetChild(i).GetChild(j).GetComponent<MeshRenderer>().material = _normalMaterial;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Examples: four parts inside with the car 30 degrees off the slot's forward gives true. At
    /// 120 degrees it is false when _isDirection is set. With three parts inside it is always
    /// false.
    /// </summary>
    private bool targetInCollider()
    {
        if (triggerEnterCount >= 4)
        {
            if (!_isDirection ||(_isDirection && Vector3.Angle(targetobject.transform.forward, transform.forward) < 90))
            {
                return true;
            }
        }
        return false;
    }
    private void OnTriggerEnter(Collider other)
    {
        // Only colliders whose parent is named Car_Collider count. The name is read from the
        // parent, so any collider reaching this trigger must have one.
        if (other.transform.parent.name == "Car_Collider")
        {
            triggerEnterCount++;
            SetMeterialColor();
            GameObject.Find("GameView").GetComponent<GameView>().RefreshMission(targetInCollider(), false);
        }
        
    }
    private void OnTriggerStay(Collider other)
    {
    }
    private void OnTriggerExit(Collider other)
    {
        if (other.transform.parent.name == "Car_Collider")
        {
            // The material and the mission state are re-evaluated only here and on enter. Turning
            // the car inside the slot without crossing a part boundary does not update them.
            triggerEnterCount--;
            SetMeterialColor();
            GameObject.Find("GameView").GetComponent<GameView>().RefreshMission(targetInCollider(), false);
        }
        
    }

    /// <summary>
    /// Collision callbacks only log the other object's layer.
    /// </summary>
    private void OnCollisionEnter(Collision collision)
    {
        Debug.Log(collision.gameObject.layer);
    }
    private void OnCollisionStay(Collision collision)
    {
        Debug.Log(collision.gameObject.layer);
    }
    private void OnCollisionExit(Collision collision)
    {
        Debug.Log(collision.gameObject.layer);
    }
}
