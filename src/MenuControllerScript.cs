/*
 * Base class for the menu controllers: state records the current step, and the step, decide and
 * back methods are empty virtuals that subclasses override as needed. TownPlayer.OpenMenu calls
 * step1 on each menu it creates, so step1 is the entry point, while steps 2 to 8 take an index.
 */
using UnityEngine;

/// <summary>
/// メニューコントローラの基底クラス
/// </summary>
public class MenuControllerScript : MonoBehaviour
{
    /// <summary>
    /// 現在のステップ
    /// </summary>
    [HideInInspector]
    public MenuState state;

    /// <summary>
    /// メニューのステップ
    /// </summary>
    public enum MenuState
    {
        step1,
        step2,
        step3,
        step4,
        step5,
        step6,
        step7,
        step8
    }

    public virtual void step1() { }
    public virtual void step2(int idx) { }
    public virtual void step3(int idx) { }
    public virtual void step4(int idx) { }
    public virtual void step5(int idx) { }
    public virtual void step6(int idx) { }
    public virtual void step7(int idx) { }
    public virtual void step8(int idx) { }
    public virtual void decide(int type) { }
    public virtual void back() { }
}
