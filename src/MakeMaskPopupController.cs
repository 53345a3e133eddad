using UnityEngine;

/// <summary>
/// Spa mask popup (Resources "MaskSpaPopup"), opened by BaseSpaView.OnMaskToolTouchDown. Showing,
/// closing and the close callback all come from BasePopupGame.
/// </summary>
public class MakeMaskPopupController : BasePopupGame
{
}
