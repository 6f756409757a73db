/*
 * One HUD entry for an active buff: the icon is set once in Initialize, and the stack text shows
 * "xN" only when the count is above 1, otherwise it is blank.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class BuffSlot : MonoBehaviour
{
    [Header("UI refs")]
    public Image buff_Icon;
    public TMP_Text buffStack;
    private ActiveBuff buff;

    public void Initialize(ActiveBuff buff)
    {
        if (buff_Icon != null) buff_Icon.sprite = buff.icon;
        UpdateSlot(Mathf.CeilToInt(buff.timeLeft), buff.stackCount);
    }

    public void UpdateSlot(int remainingSeconds, int stackCount)
    {
        if (buffStack != null)
            buffStack.text = stackCount > 1 ? $"x{stackCount}" : "";
    }
}
