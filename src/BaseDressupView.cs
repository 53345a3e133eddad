/*
 * Salon view subclass that keeps a link back to its dressup UI.
 */
using UnityEngine;
using DG.Tweening;

public class BaseDressupView : BaseSalonView {

    public BaseDressupUI m_dressupUI;
}
