/*
 * Salon UI subclass that keeps a link to its dressup view; Init does nothing.
 */
using UnityEngine;
using DG.Tweening;

public class BaseDressupUI : BaseSalonUI{
    public BaseDressupView m_dressupView;

    public void Init()
    {
    }
}
