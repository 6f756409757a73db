/*
 * Mirrors PlayerStatus's buffs as HUD slots keyed by buff id. It subscribes to the three buff
 * events. Start subscribes again, removing first, and creates slots for buffs that were already
 * running when the scene loaded. Add and update both go to CreateOrUpdateSlot, which refreshes an
 * existing slot or instantiates the prefab under buffsParent; remove destroys the slot and forgets
 * it.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuffUIManager : MonoBehaviour
{
    public static BuffUIManager Instance;

    [Header("UI")]
    public Transform buffsParent;
    public GameObject buffSlotPrefab;

    private Dictionary<string, BuffSlot> activeSlots = new Dictionary<string, BuffSlot>();

    /// <summary>
    /// One slot per buff id: added in CreateOrUpdateSlot, removed in RemoveSlot.
    /// </summary>
    private Dictionary<string, BuffSlot> slots = new Dictionary<string, BuffSlot>();

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        // zajistíme, že PlayerStatus existuje (pokud Player existuje)
        if (PlayerStatus.Instance != null)
        {
            // OnEnable už mohl odběr přidat — odebrat, ať nejsou handlery dvakrát
            PlayerStatus.Instance.OnBuffAdded -= HandleBuffAdded;
            PlayerStatus.Instance.OnBuffUpdated -= HandleBuffUpdated;
            PlayerStatus.Instance.OnBuffRemoved -= HandleBuffRemoved;
            PlayerStatus.Instance.OnBuffAdded += HandleBuffAdded;
            PlayerStatus.Instance.OnBuffUpdated += HandleBuffUpdated;
            PlayerStatus.Instance.OnBuffRemoved += HandleBuffRemoved;

            // inicializace: projdi aktivní buffy (když se scéna načetla a buffy už běží)
            foreach (var buff in PlayerStatus.Instance.GetActiveBuffs())
            {
                CreateOrUpdateSlot(buff);
            }
        }
    }

    void OnEnable()
    {
        // OnEnable runs before Start. If PlayerStatus.Instance is not set yet, subscribing waits
        // until Start.
        if (PlayerStatus.Instance != null)
        {
            Debug.Log("privolal se");
            PlayerStatus.Instance.OnBuffAdded += HandleBuffAdded;
            PlayerStatus.Instance.OnBuffUpdated += HandleBuffUpdated;
            PlayerStatus.Instance.OnBuffRemoved += HandleBuffRemoved;
        }
    }

    void OnDisable()
    {
        if (PlayerStatus.Instance != null)
        {
            // Unsubscribing keeps PlayerStatus from calling handlers on a disabled or destroyed
            // manager.
            PlayerStatus.Instance.OnBuffAdded -= HandleBuffAdded;
            PlayerStatus.Instance.OnBuffUpdated -= HandleBuffUpdated;
            PlayerStatus.Instance.OnBuffRemoved -= HandleBuffRemoved;
        }
    }

    private void HandleBuffAdded(ActiveBuff buff)
    {
        // nový buff -> vytvoříme slot a rovnou nastavíme správný čas
        CreateOrUpdateSlot(buff);
    }

    private void HandleBuffUpdated(ActiveBuff buff)
    {
        // stack changed or time refreshed
        CreateOrUpdateSlot(buff);
    }

    private void HandleBuffRemoved(string id)
    {
        RemoveSlot(id);
    }

    private void CreateOrUpdateSlot(ActiveBuff buff)
    {
        if (buff == null) return;

        // An id that already has a slot only gets its text refreshed; no second slot is created.
        if (slots.TryGetValue(buff.id, out BuffSlot existing))
        {
            existing.UpdateSlot(Mathf.CeilToInt(buff.timeLeft), buff.stackCount);
            return;
        }

        var go = Instantiate(buffSlotPrefab, buffsParent);
        var slot = go.GetComponent<BuffSlot>();
        slot.Initialize(buff);
        // ensure first update is applied (Initialize already does)
        slot.UpdateSlot(Mathf.CeilToInt(buff.timeLeft), buff.stackCount);
        // Stored under the same id that PlayerStatus later passes to OnBuffRemoved.
        slots[buff.id] = slot;
    }

    private void RemoveSlot(string id)
    {
        // A null or empty id is ignored, and an unknown id does nothing.
        if (string.IsNullOrEmpty(id)) return;
        if (slots.TryGetValue(id, out var slot))
        {
            Destroy(slot.gameObject);
            slots.Remove(id);
        }
    }
}
