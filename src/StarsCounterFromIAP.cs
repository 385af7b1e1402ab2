/*
 * Counts the shown star total up from a start value to SaveGame.CurrentNumCollectedStars after a
 * star pack purchase or a completed video. Each event handler records the start value and
 * subscribes one-shot handlers. After a purchase, the text is refreshed when the upgrade dialog
 * becomes visible, and counting starts when the fade screen finishes hiding. After a video, both
 * happen when the dialog becomes visible. StartCounter eases the number along _AnimCurve over
 * _AnimTime, plays the sound and keeps the icon just past the text.
 */
using UnityEngine;
using System.Collections;

public class StarsCounterFromIAP : MonoBehaviour
{
    public TextMesh _Text;
    public AudioSource _Sfx;

    public AnimationCurve _AnimCurve;

    [TimedValue]
    public float _AnimTime = 2.0f;

    private int m_nInitNumStars;
    private int m_nCurrentNumStars;

    public float _DelayToStartCounter;
    private float m_fTimer;

	public Transform _Icon;
	public float _IconOffset;


    private void Awake()
    {
        // Awake subscribes only these two; the other handlers are added per event, and OnDestroy
        // removes them all.
        BillingManager.EventStarsPack1Purchased += EvBoughtStarsPack;
        DialogMobileIAP.EventVideoCompleted += EvCoinsFromAd;

        m_nCurrentNumStars = SaveGame.CurrentNumCollectedStars;

    }

    private void OnDestroy()
    {
        BillingManager.EventStarsPack1Purchased -= EvBoughtStarsPack;
        FadeScreen.EventEndHiding -= EvFadeScreenEndHiding;
        DialogUpgradeShop.EventDialogBecameVisible -= EvDialogUpgradeBecameVisible;
        DialogUpgradeShop.EventDialogBecameVisible -= StartCounterFromAd;
        DialogMobileIAP.EventVideoCompleted -= EvCoinsFromAd;
    }

    private void OnDisable()
    {
        // Disabling stops both the count and the sound, leaving the text at whatever value it had
        // reached.
        _Sfx.Stop();
        StopAllCoroutines();
    }

    private void EvDialogUpgradeBecameVisible()
    {
        DialogUpgradeShop.EventDialogBecameVisible -= EvDialogUpgradeBecameVisible;

        if (_Text != null)
        {
            _Text.text = m_nCurrentNumStars.ToString();
        }
		if(_Icon != null)
		{
			// _Text is used here without a check, so assigning _Icon requires _Text. The icon's x
			// becomes the text's world-space width plus _IconOffset.
			Bounds oTextBounds = _Text.GetComponent<Renderer>().bounds;

			Vector3 vIconLocalPos = _Icon.localPosition;
			
			_Icon.localPosition = new Vector3(oTextBounds.size.x + _IconOffset, vIconLocalPos.y, vIconLocalPos.z);
		}
    }                             
                                                 
    private void EvBoughtStarsPack(bool bPurchased, int nNumStars)
    {
        if(bPurchased)
        {
            // The start value is the saved total minus a fixed amount, not minus nNumStars.
            m_nCurrentNumStars = SaveGame.CurrentNumCollectedStars - 5000;
            m_nInitNumStars = m_nCurrentNumStars;

            DialogUpgradeShop.EventDialogBecameVisible -= EvDialogUpgradeBecameVisible;
            DialogUpgradeShop.EventDialogBecameVisible += EvDialogUpgradeBecameVisible;
            FadeScreen.EventEndHiding -= EvFadeScreenEndHiding;
            FadeScreen.EventEndHiding += EvFadeScreenEndHiding;
        }
    }

    private void EvCoinsFromAd(int nNumStars)
    {
        // With a saved total of 1200 and nNumStars of 200, the count starts at 1000 and rises to
        // 1200.
        m_nCurrentNumStars = SaveGame.CurrentNumCollectedStars - nNumStars;

        m_nInitNumStars = m_nCurrentNumStars;

        DialogUpgradeShop.EventDialogBecameVisible -= StartCounterFromAd;
        DialogUpgradeShop.EventDialogBecameVisible += StartCounterFromAd;
    }

    private void StartCounterFromAd()
    {
        EvDialogUpgradeBecameVisible();

        DialogUpgradeShop.EventDialogBecameVisible -= StartCounterFromAd;

        StopAllCoroutines();
        StartCoroutine(StartCounter());
    }

    IEnumerator StartCounter()
    {
        yield return new WaitForSeconds(_DelayToStartCounter);

        _Sfx.Play();

        m_fTimer = 0.0f;

        // With a linear curve, _AnimTime 2 and a count from 1000 to 1200, the shown value after
        // 0.5 s is 1050.
        while (m_nCurrentNumStars != SaveGame.CurrentNumCollectedStars)
        {
            m_fTimer += Time.unscaledDeltaTime;

            m_nCurrentNumStars = Mathf.RoundToInt(
                Mathf.Lerp(
                    (float)m_nInitNumStars, 
                    (float)SaveGame.CurrentNumCollectedStars, 
                    _AnimCurve.Evaluate(Mathf.Clamp01(m_fTimer / _AnimTime))));

             if (_Text != null)
             {
                 _Text.text = m_nCurrentNumStars.ToString();
             }
			if(_Icon != null)
			{
				Bounds oTextBounds = _Text.GetComponent<Renderer>().bounds;

				Vector3 vIconLocalPos = _Icon.localPosition;
				
				_Icon.localPosition = new Vector3(oTextBounds.size.x + _IconOffset, vIconLocalPos.y, vIconLocalPos.z);
			}
            yield return null;
        }

        // The final write shows the exact saved total.
        if (_Text != null)
        {
             _Text.text = SaveGame.CurrentNumCollectedStars.ToString();
        }
		if(_Icon != null)
		{
			Bounds oTextBounds = _Text.GetComponent<Renderer>().bounds;

			Vector3 vIconLocalPos = _Icon.localPosition;
			
			_Icon.localPosition = new Vector3(oTextBounds.size.x + _IconOffset, vIconLocalPos.y, vIconLocalPos.z);
		}
    }

    void EvFadeScreenEndHiding()
    {
        // One-shot: it detaches before restarting the count.
        FadeScreen.EventEndHiding -= EvFadeScreenEndHiding;

        StopAllCoroutines();
        StartCoroutine(StartCounter());
    }
}
