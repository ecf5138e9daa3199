/*
 * Holds a dropped item's seq, name and type, plus the target name, which is PlayerParent by
 * default.
 */
using UnityEngine;

/// <summary>
/// ドロップアイテム
/// </summary>
public class DropItemScript : MonoBehaviour
{
    /// <summary>
    /// 拾う対象のタグ
    /// </summary>
    public string targetName = "PlayerParent";
    [HideInInspector]
    public int itemSeq;
    [HideInInspector]
    public string itemName;
    [HideInInspector]
    public int itemType;
}
