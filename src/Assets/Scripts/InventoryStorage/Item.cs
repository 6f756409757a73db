/*
 * ScriptableObject asset for a pickup: its id and icons, plus the effect, value and durations that
 * PlayerStatus reads when it applies the item's buff.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewBuff", menuName = "Inventory/Item")]
public class Item : ScriptableObject
{
    [Header("Basic Info")]
    public string itemName;
    public string itemID;
    public Sprite itemIcon;
    public Sprite buffIcon;

    [Header("Buff Settings")]
    public EffectType effect;

    public float buffDuration;
    public float buffValue;
    public float maxBuffDuration;

    public bool stackable = true;
}
