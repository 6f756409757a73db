/*
 * Tracks timed buffs on the player and derives movement stats from them. ApplyBuffFromItem merges
 * an item into the buff that has the same itemID, or adds a new buff. Update counts timers down
 * each frame and removes buffs that have run out. Every change to the buff list triggers
 * RecalculateStats, which rebuilds speed, double jumps and shield from the base values. The UI
 * follows along through three events: added, updated (on a stack or timer change, or when the
 * whole-second countdown changes) and removed by id.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class ActiveBuff
{
    /// <summary>
    /// The key that merges repeated pickups into one entry; BuffUIManager also keys its HUD slots
    /// by it.
    /// </summary>
    public string id;                // itemID
    public EffectType effect;
    public float value;
    public float timeLeft;
    public int stackCount;
    public Sprite icon;
    public bool stackable;

    /// <summary>
    /// Amount added to value for each extra stack, copied from the item's buffValue when the buff
    /// is first created.
    /// </summary>
    [System.NonSerialized] public float baseValuePerStack;
    /// <summary>
    /// Last whole-second count sent through OnBuffUpdated. It starts at -1 so the first tick always
    /// reports.
    /// </summary>
    [System.NonSerialized] public int lastReportedSeconds = -1;
    [System.NonSerialized] public List<float> timeLeftPerStack = new List<float>();
}

public class PlayerStatus : MonoBehaviour
{
    /// <summary>
    /// Each instance assigns itself in Awake, so the last one to wake wins.
    /// </summary>
    public static PlayerStatus Instance;

    public float currentSpeed = 4f;

    public int currentDoubleJumps;
    public bool hasShield;

    public float currentLuck;
    public float luckCheckInterval = 30f;
    public bool boolLuck;
    private Coroutine luckCoroutine;

    //základnì tyto staty budou ovlivnìny bufìi
    public float baseSpeed = 4f;
    public int baseDoubleJumps = 0;

    private List<ActiveBuff> activeBuffs = new List<ActiveBuff>();

    // --- events for UI ---
    public event System.Action<ActiveBuff> OnBuffAdded;
    public event System.Action<ActiveBuff> OnBuffUpdated;
    public event System.Action<string> OnBuffRemoved;

    // public getter for UI so it can populate slots on scene load if needed
    public List<ActiveBuff> GetActiveBuffs()
    {
        // Returns a copy of the list, so callers can loop over it while TickBuffs removes entries;
        // the buff objects themselves are shared.
        return new List<ActiveBuff>(activeBuffs);
    }

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        currentSpeed = baseSpeed;
        currentDoubleJumps = 0;
        hasShield = false;

        RecalculateStats();
    }

    void Update()
    {
        TickBuffs(Time.deltaTime);
    }

    private void TickBuffs(float dt)
    {
        bool changed = false;

        // Walks backwards so RemoveAt does not shift an unvisited entry into index i.
        for (int i = activeBuffs.Count - 1; i >= 0; i--)
        {
            var buff = activeBuffs[i];
            // A buff whose timeLeft is positive infinity never counts down, never reports and
            // never expires.
            if (!float.IsPositiveInfinity(buff.timeLeft))
            {
                buff.timeLeft -= dt;

                if (buff.timeLeft <= 0f)
                {
                    var removedId = buff.id;
                    activeBuffs.RemoveAt(i);
                    OnBuffRemoved?.Invoke(removedId);
                    changed = true;
                    continue;
                }

                // Rounds up, so 2.3 s left reports 3. The event therefore fires once per
                // whole-second change, not every frame.
                int rem = Mathf.CeilToInt(buff.timeLeft);
                if (rem != buff.lastReportedSeconds)
                {
                    buff.lastReportedSeconds = rem;
                    OnBuffUpdated?.Invoke(buff);
                }
            }
            // infinite buffs won't be ticked
        }

        // Stats are rebuilt only when a buff is removed; counting down alone does not change any
        // stat.
        if (changed) RecalculateStats();
    }

    public void ApplyBuffFromItem(Item item)
    {
        // Items with EffectType.None never create a buff.
        if (item == null || item.effect == EffectType.None) return;

        var internalBuff = activeBuffs.FirstOrDefault(b => b.id == item.itemID);

        if (internalBuff != null)
        {
            if (item.stackable)
            {
                // Example with buffValue 2, buffDuration 5 and maxBuffDuration 12: the first
                // pickup gives value 2 and 5 s. A second pickup with 3 s left gives stackCount 2,
                // value 4 and timeLeft min(8, 12) = 8.
                internalBuff.stackCount++;
                // increase value by baseValuePerStack
                internalBuff.value += internalBuff.baseValuePerStack;
                // refresh/extend timer (cap by item.maxBuffDuration)
                internalBuff.timeLeft = Mathf.Min(internalBuff.timeLeft + item.buffDuration, item.maxBuffDuration);
                OnBuffUpdated?.Invoke(internalBuff);
            }
            else
            {
                // not stackable -> refresh timer
                internalBuff.timeLeft = Mathf.Max(internalBuff.timeLeft, item.buffDuration);
                // On this path value and stackCount are unchanged; the timer becomes the longer of
                // the time left and a fresh buffDuration.
                OnBuffUpdated?.Invoke(internalBuff);
            }
        }
        else
        {
            // The first pickup uses buffDuration as it is; maxBuffDuration only limits later
            // stacking.
            var newBuff = new ActiveBuff
            {
                id = item.itemID,
                effect = item.effect,
                icon = item.buffIcon,
                stackable = item.stackable,
                stackCount = 1,
                value = item.buffValue,
                baseValuePerStack = item.buffValue,
                timeLeft = item.buffDuration
            };

            activeBuffs.Add(newBuff);
            OnBuffAdded?.Invoke(newBuff);
        }

        // Runs after every application, even when only a timer changed.
        RecalculateStats();
    }

    // === Hlavní pøepoèet statù podle efektù ===
    private void RecalculateStats()
    {
        // Starts from the base values on every call, so repeated recalculation never compounds.
        currentSpeed = baseSpeed;
        currentDoubleJumps = baseDoubleJumps;

        float totalSpeedUp = 0f;
        float totalSpeedDown = 0f;
        int totalDoubleJumps = 0;
        bool shield = false;

        foreach (var buff in activeBuffs)
        {
            switch (buff.effect)
            {
                case EffectType.SpeedUp: totalSpeedUp += buff.value; break;
                case EffectType.SpeedDown: totalSpeedDown += buff.value; break;
                // Each DoubleJumps buff entry adds exactly 1, whatever its value or stackCount.
                case EffectType.DoubleJumps: totalDoubleJumps += 1; break;
                // One active Shield buff of any kind is enough to turn the shield on.
                case EffectType.Shield: shield = true; break;
            }
        }

        currentSpeed += totalSpeedUp;
        currentSpeed -= totalSpeedDown;
        currentDoubleJumps += totalDoubleJumps;
        hasShield = shield;

        // Speed has a floor of 0: base 4 plus SpeedUp 2 minus SpeedDown 7 gives -1, which becomes
        // 0.
        currentSpeed = Mathf.Max(0f, currentSpeed);
    }
}
