/*
 * Applies dress-up choices to the character's sprite layers and runs the bag popup. Each Change
 * method builds the path "Lv5/<part>/<index>.png", loads it through a LoadSpriteAndReplace
 * coroutine, then enables the renderer and plays a particle once loaded. Top, bottom and dress
 * visibility is kept exclusive by ConflictTopBottom_Dress. The bag tool opens Lv5PopupGame; if it
 * was finished, its model is moved into m_bagContainer and given new sorting orders.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class Lv5ViewController : BaseDressupView {
	
	public SpriteRenderer m_top;
	public SpriteRenderer m_bottom;
	public SpriteRenderer m_dress;
	public SpriteRenderer m_shoe;
	public Transform m_bagContainer;

	public Transform m_photoPopupSavePicZone;
	public Transform m_photoPopupSaveImageContainer;

	public Transform m_dressupContainer;
	public Transform m_dressupSaveImageZone;
	public SpriteRenderer m_hair_front;
	public SpriteRenderer m_hair_back;
	public SpriteRenderer m_headwear;
	public SpriteRenderer m_brand;
	public SpriteRenderer m_makeup;

	public override void OnInit() {

	}

	public override void OnStart() {

	}

	public void InitLocalImage(){
		// A null image leaves the makeup unchanged; otherwise the sprite uses the full texture, a
		// centered pivot and 100 pixels per unit.
		StartCoroutine(PerformKit.LoadLocalImage("lv3_makeup", (t)=>{
			if (null != t) {
				m_makeup.sprite = Sprite.Create(t, new Rect(0, 0, t.width, t.height), Vector2.one * 0.5f, 100);
			}
		}));
	}

	public void ChangeTop(int index) {
		// Index 0 resets visibility and then loads top 1; for example, index 0 gives the path
		// Lv5/top/1.png.
		ConflictTopBottom_Dress(m_top.transform, m_bottom.transform, m_dress.transform, true, false, false, index == 0? true : false);
		if (index == 0) {
			index = 1;
		}

		string path = "Lv5/top/"+index+".png";
		StartCoroutine(LoadSpriteAndReplace(path, m_top, (texture)=>{
			m_top.enabled = true;
			BaseSalonManager.Instance.ShowPartParticle(m_top.transform.position);
		}));
	}

	public void ChangeBottom(int index) {
		// Same rule as tops: 0 resets visibility and loads bottom 1.
		ConflictTopBottom_Dress(m_top.transform, m_bottom.transform, m_dress.transform, false, true, false, index == 0? true : false);
		if (index == 0) {
			index = 1;
		}

		string path = "Lv5/bottom/"+index+".png";
		StartCoroutine(LoadSpriteAndReplace(path, m_bottom, (texture)=>{
			m_bottom.enabled = true;
			BaseSalonManager.Instance.ShowPartParticle(m_bottom.transform.position);
		}));
	}

	public void ChangeDress(int index) {
		// Index 0 resets visibility, but unlike top and bottom, the index is not remapped, so the
		// path uses 0.
		ConflictTopBottom_Dress(m_top.transform, m_bottom.transform, m_dress.transform, false, false, true, index == 0? true : false);

		string path = "Lv5/dress/"+index+".png";
		StartCoroutine(LoadSpriteAndReplace(path, m_dress, (texture)=>{
			m_dress.enabled = true;
			BaseSalonManager.Instance.ShowPartParticle(m_dress.transform.position);
		}));
	}

	public void ChangeShoe(int index) {
		// Shoes and headwear have no conflict handling and load whatever index they receive.
		string path = "Lv5/shoe/"+index+".png";
		StartCoroutine(LoadSpriteAndReplace(path, m_shoe, (texture)=>{
			m_shoe.enabled = true;

			BaseSalonManager.Instance.ShowPartParticle(m_shoe.transform.position);
		}));
	}

	public void ChangeHeadwear(int index) {
		string path = "Lv5/headwear/"+index+".png";
		StartCoroutine(LoadSpriteAndReplace(path, m_headwear, (texture)=>{
			m_headwear.enabled = true;
			BaseSalonManager.Instance.ShowPartParticle(m_headwear.transform.position);
		}));
	}

	public void OnBagToolClick(Transform tool) {
		Lv5PopupGame ctrl = BasePopUp.ShowPopupCanvas<Lv5PopupGame>("Lv5PopupGame", tool);
		// The delegate ignores its finish argument and checks ctrl.m_finishAll instead.
		ctrl.SetCloseDelegate((bool finish)=>{
			if (ctrl.m_finishAll) {
				OnBagToolRefresh (ctrl, tool);
			}
		});
	}
		
	private void OnBagToolRefresh(Lv5PopupGame ctrl, Transform tool) {
		// Moves the popup's model under the bag container and shrinks it to a fixed scale and
		// offset.
		Transform source = ctrl.m_model;

		source.SetParent(m_bagContainer);

		source.localScale = Vector3.one * 0.2746088f;
		source.localPosition = new Vector3(0.059f, 0.04f, 0f);

		// Each Find must succeed, because a missing child makes GetComponent throw
		// NullReferenceException.
		SpriteRenderer bgSpr = source.Find("Bg").GetComponent<SpriteRenderer>();
		SpriteRenderer diwen = source.Find("Diwen").GetComponent<SpriteRenderer>();
		SpriteRenderer tiezhi = source.Find("Tiezhi").GetComponent<SpriteRenderer>();
		SpriteRenderer cover = source.Find("Cover").GetComponent<SpriteRenderer>();
		source.Find("Shadow").gameObject.SetActive(false);
		RenderTexturePainter painter = source.Find("PaintCanva").GetComponent<RenderTexturePainter>();

		// The sorting orders stack bg at 40, paint at 42, Diwen at 44, Tiezhi at 45 and cover at
		// 46, so the paint sits between the background and the pattern.
		bgSpr.sortingLayerName = "Default";
		bgSpr.sortingOrder = 40;
		diwen.sortingLayerName = "Default";
		diwen.sortingOrder = 44;
		tiezhi.sortingLayerName = "Default";
		tiezhi.sortingOrder = 45;
		cover.sortingLayerName = "Default";
		cover.sortingOrder = 46;
		painter.sortingLayerName = "Default";
		painter.sortingOrder = 42;

		BaseSalonManager.Instance.ShowPartParticle(m_bagContainer.position, true);
		// The tick is added before the finish check, the same order the UI controller uses.
		TickController.Instance.AddTo(tool);
		BaseSalonManager.Instance.CheckLevelFinish();
	}

	public void StartPhotoStep () {
	}

	public void SaveImage() {
		// The capture mask is built from the layer's index; for example, layer 8 gives 1 << 8 =
		// 256.
		SaveLayersImage(1 << LayerMask.NameToLayer("CaptureDesign"), "lv5_dressup", m_dressupContainer, m_dressupSaveImageZone);
	}

	//  top：上衣 ， bottom： 下装加袜子，  dress是  裙子连体服

	protected void ConflictTopBottom_Dress(Transform top, Transform bottom, Transform dress, bool isTop, bool isBottom, bool isDress, bool isReset){
		// Reset takes priority. Top and bottom show both pieces and hide the dress, while dress
		// hides both; if several flags are true, the dress branch wins because it runs last.
		if (isReset) {
			top.gameObject.SetActive(true);
			bottom.gameObject.SetActive(true);
			dress.gameObject.SetActive(false);
			return;
		}
		if (isTop) {
			top.gameObject.SetActive(true);
			bottom.gameObject.SetActive(true);
			dress.gameObject.SetActive(false);
		}

		if (isBottom) {
			top.gameObject.SetActive(true);
			bottom.gameObject.SetActive(true);
			dress.gameObject.SetActive(false);
		}
		if (isDress) {
			top.gameObject.SetActive(false);
			bottom.gameObject.SetActive(false);
			dress.gameObject.SetActive(true);
		}
	}
}
