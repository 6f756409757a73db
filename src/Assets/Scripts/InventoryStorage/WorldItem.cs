/*
 * A pickup placed in the world. Each frame after movement it turns about the vertical axis so that
 * its forward axis points away from the camera. When a Player-tagged collider enters its trigger,
 * it either applies its item's buff through PlayerStatus or adds scoreValue through ScoreManager.
 * If Initialize gave it a waypoint, it then asks the WaypointManager to respawn a power-up there,
 * and finally it destroys itself.
 */
using UnityEngine;

public class WorldItem : MonoBehaviour
{
    /// <summary>
    /// Only the first item to wake is stored; later items leave this reference alone.
    /// </summary>
    public static WorldItem Instance;
    [Header("Pickup Settings")]
    public float pickupRange = 1.5f;

    [Header("Item Reference")]
    public Item itemData; //tato logika je pro zemì pokládaný item 

    private Transform cam;
    private Transform player;
    /// <summary>
    /// Blocks a second trigger from counting the same pickup before Destroy takes effect.
    /// </summary>
    private bool isCollected = false;

    WaypointManager manager;
    Waypoint parentWaypoint;

    public bool isScore = false;
    [SerializeField] private int scoreValue;

    void Awake()
    {
        if (Instance == null) { Instance = this; }
    }

    void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player").transform;
        cam = Camera.main.transform;
        // Forces the collider to be a trigger so OnTriggerEnter fires and the item never blocks
        // the player physically.
        GetComponent<Collider>().isTrigger = true;
    }

    /// <summary>
    /// Called by the spawner. Without it, manager and parentWaypoint stay null and picking up the
    /// item starts no respawn.
    /// </summary>
    public void Initialize(WaypointManager mgr, Waypoint wp)
    {
        manager = mgr;
        parentWaypoint = wp;
    }

    void Update()
    {
        if (player == null) return;
        
        float distance = Vector3.Distance(transform.position, player.position);
    }


    void LateUpdate()
    {
        if (cam != null)
        {
            Vector3 toCam = cam.position - transform.position;
            // Zeroing y limits the turn to yaw, so the item stays upright even when the camera is
            // above it.
            toCam.y = 0;
            transform.rotation = Quaternion.LookRotation(-toCam);
        }
    }

    public void SetItemData(Item item)
    {
        itemData = item;
    }

    void OnTriggerEnter(Collider other)
    {
        if (isCollected) return;

        // An item with no itemData is ignored, even when isScore is set.
        if (other.CompareTag("Player") && itemData != null)
        {
            isCollected = true;

            PlayerStatus player = PlayerStatus.Instance;
            if (player == null)
            {
                Debug.LogWarning("⚠️ PlayerStatus.Instance nebyl nalezen!");
                return;
            }

            // isScore chooses exactly one outcome, score or buff, never both.
            if(!isScore)
            {
                player.ApplyBuffFromItem(itemData);
            }
            if (isScore)
            {
                ScoreManager.Instance.AddScore(scoreValue);
            }

            if (manager != null && parentWaypoint != null)
            {
                // Clears the waypoint's item reference before the respawn. The coroutine runs on
                // the manager so it keeps going after this object is destroyed.
                parentWaypoint.currentItem = null;
                manager.StartCoroutine(manager.RespawnPowerUp(parentWaypoint));
            }
            Destroy(gameObject);
        }
    }
}
