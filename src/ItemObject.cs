/*
 * A collectible pickup. When a collider on the Player layer touches its trigger, it reports its
 * type and index to the GameView, spawns a pickup particle effect and destroys itself. Life items
 * are skipped while the GameView's crash count is zero. Enter and Stay run the same steps, so a
 * life item that was skipped can still be taken on a later physics step if the crash count rises
 * while the player is inside.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemObject : MonoBehaviour
{
    public enum ItemType
    {
        coin,
        life,
        star,
    }
    public ItemType type;
    public int itemIndex;
    /// <summary>
    /// Set just before Destroy. Unity removes the object only at the end of the frame, so further
    /// trigger callbacks in that frame would otherwise collect it again.
    /// </summary>
    private bool isDestroy;
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnTriggerEnter(Collider other)
    {
        if (isDestroy)
        {
            return;
        }
        if (other.gameObject.layer != LayerMask.NameToLayer("Player"))
        {
            return;
        }
        // When the crash count is zero the item stays where it is, untouched, and can be retried
        // by OnTriggerStay.
        if (type == ItemType.life)
        {
            if (MonoSingleton<UIManager>.Instance.GetView<GameView>().GetCrashCount() == 0)
            {
                return;
            }    
        }
        GameObject.Find("GameView").GetComponent<GameView>().GetItem(type, itemIndex);
        if(type == ItemType.coin)
        {
            // Effects spawn at the first child's position and rotation, so the prefab needs at
            // least one child.
            Instantiate(Resources.Load<GameObject>("Prefabs/Particle/Particle_Item_Coin_Add"), transform.GetChild(0).position, transform.GetChild(0).rotation);
        } 
        if (type == ItemType.star)
        {
            Instantiate(Resources.Load<GameObject>("Prefabs/Particle/Particle_Item_Star_Add"), transform.GetChild(0).position, transform.GetChild(0).rotation);
        }
        if (type == ItemType.life)
        {
            Instantiate(Resources.Load<GameObject>("Prefabs/Particle/Particle_Item_Life_Add"), transform.GetChild(0).position, transform.GetChild(0).rotation);
            // A life pickup plays two effects at the same spot.
            Instantiate(Resources.Load<GameObject>("Prefabs/Particle/Particle_Item_Star_Add2"), transform.GetChild(0).position, transform.GetChild(0).rotation);
        }
        isDestroy = true;
        Destroy(transform.gameObject);
    }
    /// <summary>
    /// Repeats OnTriggerEnter each physics step while the player stays inside; isDestroy keeps it
    /// to one collection.
    /// </summary>
    private void OnTriggerStay(Collider other)
    {
        if (isDestroy)
        {
            return;
        }
        if (other.gameObject.layer != LayerMask.NameToLayer("Player"))
        {
            return;
        }
        if (type == ItemType.life)
        {
            if (MonoSingleton<UIManager>.Instance.GetView<GameView>().GetCrashCount() == 0)
            {
                return;
            }
        }
        GameObject.Find("GameView").GetComponent<GameView>().GetItem(type, itemIndex);
        if (type == ItemType.coin)
        {
            Instantiate(Resources.Load<GameObject>("Prefabs/Particle/Particle_Item_Coin_Add"), transform.GetChild(0).position, transform.GetChild(0).rotation);
        }
        if (type == ItemType.star)
        {
            Instantiate(Resources.Load<GameObject>("Prefabs/Particle/Particle_Item_Star_Add"), transform.GetChild(0).position, transform.GetChild(0).rotation);
        }
        if (type == ItemType.life)
        {
            Instantiate(Resources.Load<GameObject>("Prefabs/Particle/Particle_Item_Life_Add"), transform.GetChild(0).position, transform.GetChild(0).rotation);
            Instantiate(Resources.Load<GameObject>("Prefabs/Particle/Particle_Item_Star_Add2"), transform.GetChild(0).position, transform.GetChild(0).rotation);
        }
        isDestroy = true;
        Destroy(transform.gameObject);
    }
    private void OnTriggerExit(Collider other)
    {

    }
}
