/*
 * Moves a map marker between road points, which are children of m_roadsTF named "L" plus an index.
 * Each move method builds a DOTween sequence and returns the seconds a caller should wait.
 */
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Map sign.
/// </summary>

public class MapSign : MonoBehaviour {

    public Transform m_roadsTF;

    #region Awake
    void Awake() {
    }
    #endregion

    public void SetCurrentPosition(int currentIndex) {
        Transform srcTF = TransformKit.findChild(m_roadsTF, "L" + currentIndex);
        transform.localPosition = srcTF.localPosition;
        // Zero scale hides the marker until a move tween grows it.
        transform.localScale = Vector3.zero;
    }

    public float MoveTheFirstTime() {
        Transform destTF = TransformKit.findChild(m_roadsTF, "L" + 1);

        Sequence seq = DOTween.Sequence();
        seq.Append(transform.DOLocalMove(destTF.localPosition, 10, false)).SetEase(Ease.Linear);
        seq.Join(transform.DOScale(0, 1).SetDelay(9));

        seq.Play();

        // The sequence ends at 10 s: it moves over 10 s and shrinks from 9 s to 10 s. The method
        // returns 11.
        return 11; 
    }

    public float Move(int srcIndex, int destIndex) {
        Transform srcTF = TransformKit.findChild(m_roadsTF, "L" + srcIndex);
        Transform destTF = TransformKit.findChild(m_roadsTF, "L" + destIndex);

        bool isRight = true;
        // The marker is mirrored when it heads toward a larger x. For example, src.x = 2 and
        // dest.x = 5 give an x scale of -1.
        if (destTF.localPosition.x > srcTF.localPosition.x) {
            isRight = false;
        }

        float scaleX = (isRight) ? 1 : -1;
        float offsetScale = (isRight) ? 1 : -1;

        transform.localPosition = srcTF.localPosition;
        transform.localScale = Vector3.zero;

        Sequence seq = DOTween.Sequence();
        seq.Append(transform.DOScale(new Vector3(1 * offsetScale, 1, 0), 1));
        seq.Join(transform.DOLocalMove(destTF.localPosition, 5, false).SetEase(Ease.Linear).SetDelay(1));
        seq.Append(transform.DOScale(0, 1));

        seq.Play();


        // 7 matches the sequence length: it grows over 0–1 s, the joined move is delayed to 1–6 s,
        // and the appended shrink runs 6–7 s.
        return 7;
    }
}
