/*
 * Displays one collection slot and animates it: a number, an empty-slot look and a filled card
 * face with a back. MasterSize, driven by the viewer's zoom progress, crossfades the grid-view and
 * close-up overlays, and MasterAlpha fades the whole card; both setters reapply the colours
 * through UpdateSize. SetCard fills the face from card data and enables Flip, while Move and Flip
 * run short tween sequences that work through these properties and the transform.
 */
using UnityEngine;

public class BestiaryCard : MonoBehaviour 
{
    public GameObject _Root;
    public TextMesh _Number;
    public TextMesh _Label;
    public TextMesh _CardID;
    public TextMesh _CardsNo;

    public Sprite _GoldBkgSprite;
    public Sprite _GoldRewersSprite;

    public SpriteRenderer _Background;
    public SpriteRenderer _BackgroundMulti1;
    public SpriteRenderer _BackgroundMulti2;
    public SpriteRenderer _Card;
    public SpriteRenderer Size0;
    public SpriteRenderer Size2;
    public SpriteRenderer _CardRewers;
    public SpriteRenderer _Icon;
    public SpriteRenderer _CardsNoIcon;
    public GameObject _Rewers;

    /// <summary>
    /// Original colours cached in Awake, so later alpha changes keep each element's tint.
    /// </summary>
    private Color Size0_org;
    private Color Size2_org;
    private Color Number_org;
    private Color Card_org;
    private Color CardNo_org;
    private Color Bkg_org;
    private Color Rewers_org;

    /// <summary>
    /// master_size is 0 in the grid and 1 in close-up; master_alpha multiplies each alpha that
    /// UpdateSize sets.
    /// </summary>
    float master_size = 1.0f;
    float master_alpha = 1.0f;
    public Color _GoldNormal;
    public Color _GoldAdditive;
	
	public float MasterSize
	{
		get{return master_size;}
		set { master_size = value; UpdateSize(); }
	}
	
	/// <summary>
	/// Tweened by name in Move through floatProp, so renaming it breaks the fade.
	/// </summary>
	public float MasterAlpha
	{
		get{return master_alpha;}
		set { master_alpha = value; UpdateSize(); }
	}

    void Awake()
    {
        Size0_org = Size0.color;
        Size2_org = Size2.color;
        Number_org = _Number.color;
        Card_org = _Card.color;
        Bkg_org = _Background.color;
        Rewers_org = _CardRewers.color;
        CardNo_org = _CardsNo.color;

        // Starts with the grid look and a hidden face until SetCard enables it.
        MasterSize = 0.0f;
        _Background.enabled = false;
        _Card.enabled = false;
        _BackgroundMulti1.enabled = false;
        _BackgroundMulti2.enabled = false;

        _Number.renderer.sortingOrder = 0;
        _Label.renderer.sortingOrder = 5;
        _CardID.renderer.sortingOrder = 5;
    }


    void Start()
    {
    }

	void Update()
	{

	}

    /// <summary>
    /// Values outside 0..1 leave all colours unchanged. Example: master_size 0.5 and master_alpha 1
    /// give both overlays alpha 0.5, a number scale of 0.85 and a count alpha of 0.5.
    /// </summary>
    void UpdateSize()
    {
        if (master_size >= 0.0f && master_size <= 1.0f)
        {
            float t = Mathf.InverseLerp(0.0f, 1.0f, master_size);

            Size0_org.a = (1.0f - t) * master_alpha;
            Size0.color = Size0_org;

            _Number.transform.localScale = Vector3.Lerp(Vector3.one * 1.0f, Vector3.one * 0.7f, t);

            Size2_org.a = t * master_alpha;
            Size2.color = Size2_org;

            // Near either end, the overlay that is almost transparent is switched off.
            if (master_size < 0.02f)
            {
                Size0.gameObject.SetActive(true);
                Size2.gameObject.SetActive(false);
            }
            else if (master_size > 0.98f)
            {
                Size0.gameObject.SetActive(false);
                Size2.gameObject.SetActive(true);
            }
            else
            {
                Size0.gameObject.SetActive(true);
                Size2.gameObject.SetActive(true);
            }

            Number_org.a = master_alpha;
            _Number.color = Number_org;

            Card_org.a = master_alpha;
            _Card.color = Card_org;

            Bkg_org.a = master_alpha;
            _Background.color = Bkg_org;

            Rewers_org.a = master_alpha;
            _CardRewers.color = Rewers_org;

            // The count fades in only with zoom, so it is invisible in the grid.
            CardNo_org.a = master_size * master_alpha;
            _CardsNo.color = CardNo_org;
            _CardsNoIcon.color = CardNo_org;

			// Single copies never show the count.
			if(cards_no <=1)
			{
				_CardsNo.gameObject.SetActive(false);
				_CardsNoIcon.gameObject.SetActive(false);
			}
        }
    }

    public void SetNumber(int number)
    {
        _Number.text = number.ToString("00");
    }

    /// <summary>
    /// Skips moves under 0.1 units; otherwise fades out over 0.2 seconds, jumps at the end of the
    /// fade and, if asked, fades back in from 0.21 seconds.
    /// </summary>
    public void Move(Vector3 new_position, bool show_after_move = true)
    {
		if( Vector3.Distance( new_position, this.transform.position ) < 0.1f )
			return;
		
        var sequence = new GoTweenFlow();
        GoTween hide = new GoTween(this, 0.2f, new GoTweenConfig().floatProp("MasterAlpha", 0.0f, false).setEaseType(GoEaseType.Linear), null);
        hide.setOnCompleteHandler((f) => transform.position = new_position);
        sequence.insert(0.01f, hide);

        if (show_after_move == true)
        {
            GoTween show = new GoTween(this, 0.2f, new GoTweenConfig().floatProp("MasterAlpha", 1.0f, false).setEaseType(GoEaseType.Linear), null);
            sequence.insert(0.21f, show);
        }

        sequence.autoRemoveOnComplete = true;
        sequence.play();
    }

	public void MoveInstant( Vector3 new_position )
	{
		transform.position = new_position;
	}
	
	int cards_no = 0;
    /// <summary>
    /// Fills the face from card data and makes the card flippable; extra background layers appear
    /// for 2, and for 3 or more, copies.
    /// </summary>
    public void SetCard(CardsManager.CardData card, bool gold, int number)
    {
        Sprite sprite_card = card._Card.LoadSprite();
        _Card.enabled = true;
        _Card.sprite = sprite_card;

        _Background.enabled = true;
        _CardID.text = number.ToString("00");

		_Label.GetComponent< LocalizationTextMesh >()._TextID = card._Card._DescriptionID;
		_Label.GetComponent< LocalizationTextMesh >().Text = TSingleton<LocalizationManager>.singleton.GetText(card._Card._DescriptionID);

        if (gold)
        {
            _Background.sprite = _GoldBkgSprite;
            _CardRewers.sprite = _GoldRewersSprite;
        }

        if (card._NumCollected > 1)
            _BackgroundMulti1.enabled = true;

        if (card._NumCollected > 2)
            _BackgroundMulti2.enabled = true;

		cards_no = card._NumCollected;
        _CardsNo.text = cards_no.ToString("00");

		if( cards_no > 1 )
		{		
        	_CardsNo.gameObject.SetActive(true);
        	_CardsNoIcon.gameObject.SetActive(true);
		}
		else
		{
			_CardsNo.gameObject.SetActive(false);
        	_CardsNoIcon.gameObject.SetActive(false);
		}
		
        Size0.gameObject.SetActive(false);
        Size2.gameObject.SetActive(false);

        // _IconID is 1-based.
        _Icon.sprite = TSingleton<CardsManager>.singleton._CardIconss[card._Card._IconID - 1];

        // A gold card gets gold sprites on every background layer whatever gold says, plus gold
        // text and icon colours.
        if (card._Card._Gold == true)
        {
            _Background.sprite = _GoldBkgSprite;
            _BackgroundMulti1.sprite = _GoldBkgSprite;
            _BackgroundMulti2.sprite = _GoldBkgSprite;
            _CardRewers.sprite = _GoldRewersSprite;

            _Label.color = _GoldNormal;
            _CardID.color = _GoldNormal;
            _Icon.color = _GoldAdditive;
        }

        card_visible = true;
    }

    bool flipped = false;
    bool flipping = false;
    bool card_visible = false;


    GoTweenFlow flow;

    /// <summary>
    /// Turns the card back to its face only when the back is showing.
    /// </summary>
    public void UnFlip()
    {
        if (flipped == true)
            Flip();
    }

    /// <summary>
    /// Rotates the root edge-on over 0.2 seconds, toggles the back at that point, then rotates it
    /// face-on again. Returns false without animating when no card is set or a flip is already
    /// turning.
    /// </summary>
    public bool Flip()
    {
        if (card_visible == false || flipping == true)
            return false;

		_Label.GetComponent< LocalizationTextMesh >().UpdateCharacterSize();
		
        flipping = true;
        var sequence = new GoTweenFlow();
        GoTween hide = new GoTween(_Root.transform, 0.2f, new GoTweenConfig().rotation(Quaternion.AngleAxis(90.0f, Vector3.up), false).setEaseType(GoEaseType.CubicInOut), null);

        hide.setOnCompleteHandler((f) =>
        {
            flipped = !flipped;

            if( flipped == true)
                _Rewers.gameObject.SetActive(true);
            else
                _Rewers.gameObject.SetActive(false);
            
			flipping = false;
        });
		
        sequence.insert(0.01f, hide);

        GoTween show = new GoTween(_Root.transform, 0.2f, new GoTweenConfig().rotation(Quaternion.AngleAxis(0.0f, Vector3.up), false).setEaseType(GoEaseType.CubicInOut), null);
        sequence.insert(0.21f, show);

        sequence.autoRemoveOnComplete = true;
        sequence.play();

        return true;
    }
}
