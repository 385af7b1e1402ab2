/*
 * Runs one rescuable human: each frame it hides the model when it is too far from the camera's
 * current position, picks the nearer player and runs a collect cycle. The player has to stay
 * inside collectRadius until collectTimer runs down, while a progress ring is tinted from the
 * gradient keys. The human is then reeled in along a line to the player and destroyed after
 * awarding points. A separate timer drives a speech bubble whose sprite row comes from the current
 * eCollectHumanState. SetState queues a state and CollectHuman later applies it through SetBubble.
 */
using UnityEngine;
using System.Collections.Generic;

public class Human : MonoBehaviour
{
    /// <summary>
    /// Maps a state to a bubble sprite index and to the frame rate of that bubble's animation.
    /// </summary>
    [System.Serializable]
    public class BubbleAnim
    {
        public Human.eCollectHumanState _State;
        public int _Index;
        public float _Speed = 5f;
    }

    

    public Transform TextBubble;
    public Gradient _TextBubbleFadeOut;
    public AnimationCurve _TextBubbleFadeInScale;
    public AnimationCurve _TextBubbleSwitchScale;
    /// <summary>
    /// Seconds before the first bubble appears, rolled once in Start.
    /// </summary>
    public Vector2 _TextBubbleDelayMinMax = new Vector2(4f, 6f);
    public Vector2 _TextBubbleVisibilityTimeMinMax = new Vector2(4f, 5f);
    public float _TextBubbleFadeOutSpeed = 1f;
    public float _TextBubbleFadeInScaleSpeed = 1f;
    public float _TextBubbleSwitchScaleSpeed = 1f;
    /// <summary>
    /// Once the bubble timer passes a value rolled from this range and the human is not ahead of
    /// the player, the state becomes Angry.
    /// </summary>
    public Vector2 _TextBubbleAgryTimeMinMax = new Vector2(8f, 10f);
    /// <summary>
    /// Static events fired from OnCollected, for every collected human and for collected VIPs.
    /// </summary>
    public static System.Action<Human> onCollectedEvent;
    public static System.Action<Human> EventCollectedVip;
    /// <summary>
    /// Multiplied once in Start by the card modifier, so values changed in the inspector after
    /// Start have no effect.
    /// </summary>
    public float collectRadius = 3f;
    public float collectTime = 2f;
    public Human.BubbleAnim[] _TextBubbleStoryAnim;
    public int Points;
    public GameObject CollectFxPrefab;
    public bool ignoreStats = true;
    public Transform _RotationPivot;
    public Transform _Human;
    public Vector2 _TrackingAngularSpdMinMax = new Vector2(160f, 180f);
    public Vector2 _TrackingSmoothTimeMinMax = new Vector2(0.4f, 0.6f);
    public Transform Shadow;
    public GameObject ring;
    public ProgressRing progressRing;
    public GUILineRenderer lineRenderer;
    public AudioClip sfxOutOfRange;
    public AudioClip sfxProgressStart;
    /// <summary>
    /// Keys are walked in array order and compared to progress from 0 to 1, so they must be sorted
    /// by time and there must be at least one.
    /// </summary>
    public Human.GradientKey[] gradient;
    
    private Vector3 lineOffset = new Vector3(0f, 0f, 0.1f);
    /// <summary>
    /// Distance from the player to the human while it is being reeled in; it is smooth-damped
    /// toward zero.
    /// </summary>
    private float lineLenght;
    private float lineVelocity;
    /// <summary>
    /// Counts down from collectTime while in range. It is reset only after the out-of-range pulse
    /// ends, so re-entering during the pulse keeps the progress.
    /// </summary>
    private float collectTimer;
    /// <summary>
    /// Set to 0.5 s when the player leaves the radius; while it is positive the ring blinks.
    /// </summary>
    private float outOfRangeTimer;
    private bool collected;
    private bool inRange;
    private Transform m_COTransform;
    private AudioSource m_COAudio;
    private Renderer m_rendRingAnim;
    private Renderer m_rendRing;
    private Renderer m_rendLine;
    private List<GUILineRenderer.GUILinePoint> linePoints = new List<GUILineRenderer.GUILinePoint>();
    private Human.eCollectHumanState m_State;
    private Human.eCollectHumanState m_NextState;
    /// <summary>
    /// Delay before m_NextState is applied. SetBubble sets it to 0.5 s, and SetState only re-rolls
    /// it below 0.1 s, so state changes are spaced out.
    /// </summary>
    private float m_fStateChangeTimer;
    /// <summary>
    /// Starts negative and counts up. The bubble shows once it passes -1, fades after
    /// m_fTextBubbleVisibilityTime and is reset to -1 when a new bubble starts.
    /// </summary>
    private float m_fTextBubbleTimer;
    private Vector3 m_vTextBubbleStartScale;
    private float m_fTextBubbleVisibilityTime;
    private float m_fTextBubbleAngryTime;
    private AnimationCurve m_TextBubbleAnim;
    private float m_fTextBubbleAnimSpeed;
    /// <summary>
    /// Row of the bubble sprite sheet, from 0 to 3.
    /// </summary>
    private int m_nBubbleStoryAnimIdx;
    private float m_fBubbleStoryAnimFrame;
    private float m_fBubbleStoryAnimSpeed;
    private bool m_bTrackPlayer;
    private float m_fAngularSpeed;
    private float m_fSmoothTime;
    private float m_fAngularVelocity;
    /// <summary>
    /// Fast position of the human and its water offset, cached by UpdateFastPos and compared in
    /// Update against the camera's value.
    /// </summary>
    private int m_nFastPos;
    private int m_nFastPosOffset;
    public bool VIP;
    public Animation humanAnimation;
    public Material[] randomMaterials;
    public Renderer replaceInRenderer;
    public string[] _IdleAnimNames;
    private bool m_bHumanVisible = true;
    private Material m_TextBubbleMaterial;

    private void Start()
    {			
        // Gives this instance a random skin when materials and a target renderer are set.
        if(randomMaterials != null && randomMaterials.Length > 0 && replaceInRenderer)
        {
            replaceInRenderer.material = randomMaterials[UnityEngine.Random.Range(0, randomMaterials.Length)];
        }
        this.collectRadius *= TSingleton<CardsManager>.singleton.ShipRescueRangeModificator;
        this.collectTimer = this.collectTime;
        this.m_COTransform = base.transform;
        this.m_rendRingAnim = this.progressRing.renderer;
		
        if (this.ring)
        {
            this.m_rendRing = this.ring.renderer;
            // Copies the ring's local rotation into its world rotation, so its parent's rotation
            // no longer tilts it.
            this.ring.transform.rotation = this.ring.transform.localRotation;
        }
        this.m_rendLine = this.lineRenderer.renderer;
        this.lineRenderer.transform.rotation = Quaternion.identity;
        this.m_COAudio = base.audio;
        // The two endpoints that CollectHuman rewrites every frame while the line is shown.
        this.linePoints.Add(new GUILineRenderer.GUILinePoint(Vector3.zero, 1f));
        this.linePoints.Add(new GUILineRenderer.GUILinePoint(Vector3.zero, 1f));
        this.ShowRing(false);
        Stage.EventStartGame += new System.Action(this.EvStartGame);
        Stage.EventGameCompleted += new System.Action(this.EvMissionEnd);
        Stage.EventGameOver += new System.Action(this.EvMissionEnd);
        // Clones the bubble material so that colour and texture offset changes stay on this
        // instance; OnDestroy destroys the clone.
        this.TextBubble.renderer.material = new Material(this.TextBubble.renderer.material);
        this.TextBubble.renderer.material.hideFlags = HideFlags.HideAndDontSave;
        this.m_TextBubbleMaterial = this.TextBubble.renderer.material;
        // A delay of 4 gives -5, so the bubble first shows after 4 s, when the timer reaches -1.
        this.m_fTextBubbleTimer = -UnityEngine.Random.Range(this._TextBubbleDelayMinMax.x, this._TextBubbleDelayMinMax.y) - 1f;
        this.m_fTextBubbleVisibilityTime = UnityEngine.Random.Range(this._TextBubbleVisibilityTimeMinMax.x, this._TextBubbleVisibilityTimeMinMax.y);
        this.m_fTextBubbleAngryTime = UnityEngine.Random.Range(this._TextBubbleAgryTimeMinMax.x, this._TextBubbleAgryTimeMinMax.y);
        this.TextBubble.renderer.enabled = false;
        this.m_vTextBubbleStartScale = this.TextBubble.localScale;
        this.m_bTrackPlayer = true;
        // Forced, so the Idle bubble row and the scale animation are set at once rather than after
        // a delay.
        this.SetState(Human.eCollectHumanState.Idle, true);
        this.m_fAngularSpeed = UnityEngine.Random.Range(this._TrackingAngularSpdMinMax.x, this._TrackingAngularSpdMinMax.y);
        this.m_fSmoothTime = UnityEngine.Random.Range(this._TrackingSmoothTimeMinMax.x, this._TrackingSmoothTimeMinMax.y);
        this.UpdateFastPos();
    }

    private void OnEnable()
    {
        this.UpdateFastPos();
    }

    private void OnDestroy()
    {
        // A new delegate on the same instance and method compares equal, so these lines remove the
        // handlers added in Start.
        Stage.EventStartGame -= new System.Action(this.EvStartGame);
        Stage.EventGameCompleted -= new System.Action(this.EvMissionEnd);
        Stage.EventGameOver -= new System.Action(this.EvMissionEnd);
        if (this.m_TextBubbleMaterial)
        {
            UnityEngine.Object.Destroy(this.m_TextBubbleMaterial);
        }
    }

    private void PulseRing()
    {
        // With the timer falling from 0.5 to 0, the frequency goes from 40 to 50. For example, at
        // 0.5 sin(0.5*40) is about 0.91, so the ring is shown.
        float t = Mathf.Lerp(50f, 30f, this.outOfRangeTimer);
        bool show = Mathf.Sin(this.outOfRangeTimer * t) >= 0f;
        this.ShowRing(show);
    }

    public virtual void ShowRing(bool show)
    {
        this.m_rendRingAnim.enabled = show;
        if (this.m_rendRing)
        {
            this.m_rendRing.enabled = show;
        }
        this.m_rendLine.enabled = show;
    }

    public virtual void Update()
    {
        // The human is hidden when the camera is more than 10 fast positions past it, or when the
        // difference minus the water offset falls below -12. For example, a difference of 11 hides
        // it.
        int nFastPosDelta = GameCamera.singleton.FastPos - this.m_nFastPos;
        if (nFastPosDelta > 10 || nFastPosDelta - this.m_nFastPosOffset < -12)
        {
            this.ShowHuman(false);
            return;
        }
        this.ShowHuman(true);
        if (!Stage.singleton.isStarted() || Stage.singleton.isGameOver())
        {
            return;
        }
        // With two players, the one nearer to the human model does the collecting this frame.
        if (Player.secondPlayer == null)
        {
            this.CollectHuman(Player.singleton);
        }
        else if (Vector3.Distance(this._Human.position, Player.singleton.Position) < Vector3.Distance(this._Human.position, Player.secondPlayer.Position))
        {
            this.CollectHuman(Player.singleton);
        }
        else
        {
            this.CollectHuman(Player.secondPlayer);
        }
    }

    private void CollectHuman(Player player)
    {
        if (player.IsDestroyed)
        {
            return;
        }
        Vector3 position = player.Position;
        Vector3 position2 = this._Human.position;
        float deltaTime = Time.deltaTime;
        Vector3 mainPlanePosition = GameCamera.singleton.GetMainPlanePosition(position2);
        Vector3 a = mainPlanePosition - position;
        // Squared distance from the human, projected onto the main plane, to the player. It is
        // compared with the squared radius, so no square root is needed.
        float sqrMagnitude = a.sqrMagnitude;
        if (this.collected)
        {
            // With a smooth time of 0.1 s the line shrinks to near zero in a few tenths of a
            // second, and the human is placed along the player-to-human direction at that length.
            this.lineLenght = Mathf.SmoothDamp(this.lineLenght, 0f, ref this.lineVelocity, 0.1f);
            Vector3 b = (position2 - position).normalized * this.lineLenght;
            this._Human.position = position + b;
            // At 0.5 units or less the rescue completes: effects, stats, points, then destruction.
            if (this.lineLenght <= 0.5f)
            {
                this.OnCollected();
                if (!this.ignoreStats)
                {
                    Stage.singleton._Stats_HumanRescued++;
                }
                Stage.singleton.AddPoints(this.Points);
                Destroy(base.gameObject);
                // Disabling stops further Updates before Destroy takes effect at the end of the
                // frame.
                base.enabled = false;
            }
        }
        else if (sqrMagnitude <= this.collectRadius * this.collectRadius)
        {
            // For example, with collectTime 2 and 0.5 s left, progress is 1 - 0.25 = 0.75.
            float fProgress = 1f - Mathf.Clamp01(this.collectTimer / this.collectTime);
            Color color = this.gradient[0].color;
            this.progressRing.SetProgress(fProgress);
            if (fProgress > float.Epsilon)
            {
                if (fProgress >= 1f)
                {
                    color = this.gradient[this.gradient.Length - 1].color;
                }
                else
                {
                    // Finds the first key at or beyond the progress and blends it with the
                    // previous key. With keys at 0, 0.5 and 1, progress 0.75 blends keys 1 and 2
                    // at t = 0.5.
                    for (int i = 1; i < this.gradient.Length; i++)
                    {
                        if (fProgress <= this.gradient[i].time)
                        {
                            Human.GradientKey gradientKey = this.gradient[i - 1];
                            Human.GradientKey gradientKey2 = this.gradient[i];
                            float t = Mathf.InverseLerp(gradientKey.time, gradientKey2.time, fProgress);
                            color = Color.Lerp(gradientKey.color, gradientKey2.color, t);
                            break;
                        }
                    }
                }
            }
            this.m_rendRingAnim.material.color = color;
            this.collectTimer -= deltaTime;
            // Only on the first frame inside the radius, so the start sound and the Collecting
            // state are not retriggered.
            if (!this.inRange)
            {
                this.OnProgressStart();
            }
            this.inRange = true;
            this.ShowRing(true);
            // The collect completes: the shadow and ring are hidden, the line stays visible, and
            // the timer is set to 100 so the bubble fades out fully.
            if (this.collectTimer <= 0f)
            {
                this.collected = true;
                if (this.Shadow)
                {
                    this.Shadow.gameObject.SetActive(false);
                }
                this.ShowRing(false);
                this.m_rendLine.enabled = true;
                this.lineLenght = (this._Human.position - position).magnitude;
                this.m_fTextBubbleTimer = 100f;
            }
        }
        else
        {
            // The first frame outside the radius starts a 0.5 s grace pulse with the out-of-range
            // sound.
            if (this.inRange)
            {
                this.inRange = false;
                this.outOfRangeTimer = 0.5f;
                this.m_COAudio.Pause();
                this.m_COAudio.PlayOneShot(this.sfxOutOfRange);
                this.SetState(Human.eCollectHumanState.OutOfRange, false);
            }
            if (this.outOfRangeTimer > 0f)
            {
                this.PulseRing();
                this.outOfRangeTimer -= deltaTime;
                // When the grace time runs out, all progress is lost and the ring is hidden.
                if (this.outOfRangeTimer <= float.Epsilon)
                {
                    this.collectTimer = this.collectTime;
                    this.m_COAudio.Stop();
                    this.progressRing.SetProgress(0f);
                    this.ShowRing(false);
                    this.outOfRangeTimer = 0f;
                }
            }
        }
        if (this.m_rendLine.enabled)
        {
            // Endpoints are stored relative to this object, offset 0.1 on z at the player end, and
            // end at the human's projected position.
            Vector3 lineStart = position + this.lineOffset;
            this.linePoints[0].pos = lineStart - this.m_COTransform.position;
            this.linePoints[1].pos = mainPlanePosition - this.m_COTransform.position;
            this.lineRenderer.SetPoints(this.linePoints);
        }
        // Applies a queued state once its delay elapses, unless it is already current.
        if (this.m_fStateChangeTimer > 0f)
        {
            this.m_fStateChangeTimer -= Time.deltaTime;
            if (this.m_NextState != this.m_State && this.m_fStateChangeTimer <= 0f)
            {
                this.SetBubble(this.m_NextState);
            }
        }
        this.m_fTextBubbleTimer += Time.deltaTime;
        if (this.m_fTextBubbleTimer > -1f)
        {
            this.TextBubble.renderer.enabled = true;
            // Scale starts when the timer passes -1. For example, at speed 2 the curve is fully
            // played by timer -0.5.
            float t2 = Mathf.Clamp01((this.m_fTextBubbleTimer + 1f) * this.m_fTextBubbleAnimSpeed);
            this.TextBubble.transform.localScale = this.m_vTextBubbleStartScale * this.m_TextBubbleAnim.Evaluate(t2);
        }
        // Past the visibility time the colour comes from the fade gradient. At fade speed 1 it
        // reaches the gradient's end 1 s later.
        if (this.m_fTextBubbleTimer > this.m_fTextBubbleVisibilityTime)
        {
            this.TextBubble.renderer.enabled = true;
            float t3 = Mathf.Clamp01((this.m_fTextBubbleTimer - this.m_fTextBubbleVisibilityTime) * this._TextBubbleFadeOutSpeed);
            this.TextBubble.renderer.material.color = this._TextBubbleFadeOut.Evaluate(t3);
        }
        else
        {
            // The lerp factor is clamped to 1, so at a time scale of 0.05 or more the colour snaps
            // straight to white.
            this.TextBubble.renderer.material.color = Color.Lerp(this.TextBubble.renderer.material.color, Color.white, 20f * Time.timeScale);
        }
        this.AnimBubble();
        // Becomes angry only when the human is not more than one unit ahead of the player on z.
        if (this.m_fTextBubbleTimer > this.m_fTextBubbleAngryTime && mainPlanePosition.z < player.Position.z + 1f)
        {
            this.SetState(Human.eCollectHumanState.Angry, true);
        }
        if (this.m_bTrackPlayer)
        {
            // Direction to the human, flattened and moved into the pivot's local frame, so x tells
            // which way to turn.
            Vector3 toHuman = mainPlanePosition - position;
            toHuman.y = 0f;
            toHuman.Normalize();
            toHuman = Quaternion.Inverse(this._RotationPivot.rotation) * toHuman;
            toHuman.y = 0f;
            toHuman.Normalize();
            // When the human is behind, x is forced to ±1 so that it turns at full speed.
            if (toHuman.z < 0f)
            {
                toHuman.x = Mathf.Sign(toHuman.x);
            }
            if (toHuman.z < 0f || Mathf.Abs(toHuman.x) > 0.3f)
            {
                float target = this.m_fAngularSpeed * toHuman.x;
                // Called only for its ref output: m_fAngularVelocity eases toward m_fAngularSpeed
                // * x. Between 0.3 and -0.3 in front, the last velocity is kept.
                Mathf.SmoothDampAngle(0f, target, ref this.m_fAngularVelocity, this.m_fSmoothTime);
            }
            if (Mathf.Abs(this.m_fAngularVelocity) > float.Epsilon)
            {
                this._RotationPivot.rotation = Quaternion.Euler(0f, this.m_fAngularVelocity * Time.deltaTime, 0f) * this._RotationPivot.rotation;
            }
        }
        // Starts a random idle clip whenever none is playing.
        if (!this._Human.animation.isPlaying && this._IdleAnimNames.Length > 0)
        {
            string animation = this._IdleAnimNames[UnityEngine.Random.Range(0, this._IdleAnimNames.Length)];
            this._Human.animation.Play(animation);
        }
    }

    /// <summary>
    /// Queues a state. force applies it at once, and otherwise CollectHuman applies it after the
    /// delay.
    /// </summary>
    private void SetState(Human.eCollectHumanState eState, bool force = false)
    {
        this.m_NextState = eState;
        if (this.m_fStateChangeTimer < 0.1f)
        {
            this.m_fStateChangeTimer = UnityEngine.Random.Range(0.15f, 0.25f);
        }
        if (force)
        {
            this.SetBubble(this.m_NextState);
        }
    }

    private void SetBubble(Human.eCollectHumanState eState)
    {
        if (this.collected)
        {
            return;
        }
        int nBubbleIndex = 0;
        // If several entries match, the last one wins. If none match, the index stays 0 and the
        // bubble object is deactivated below.
        foreach (Human.BubbleAnim bubbleAnim in this._TextBubbleStoryAnim)
        {
            if (eState == bubbleAnim._State)
            {
                nBubbleIndex = bubbleAnim._Index;
                // Index 1 maps to row 3 and index 4 to row 0.
                this.m_nBubbleStoryAnimIdx = 3 - Mathf.Clamp(nBubbleIndex - 1, 0, 4);
                this.m_fBubbleStoryAnimSpeed = bubbleAnim._Speed;
            }
        }
        this.m_State = this.m_NextState;
        this.m_fStateChangeTimer = 0.5f;
        // Not yet shown or already faded out gives the fade-in scale. A bubble still showing gets
        // the switch scale. Between -1 and 0 the current curve is kept.
        if (this.m_fTextBubbleTimer <= -1f || this.m_fTextBubbleTimer > this.m_fTextBubbleVisibilityTime + 1f)
        {
            this.m_TextBubbleAnim = this._TextBubbleFadeInScale;
            this.m_fTextBubbleAnimSpeed = this._TextBubbleFadeInScaleSpeed;
        }
        else if (this.m_fTextBubbleTimer >= 0f)
        {
            this.m_TextBubbleAnim = this._TextBubbleSwitchScale;
            this.m_fTextBubbleAnimSpeed = this._TextBubbleSwitchScaleSpeed;
        }
        // Restarts the visibility window, so a bubble that was already showing is displayed again.
        if (this.m_fTextBubbleTimer >= 0f)
        {
            this.m_fTextBubbleTimer = -1f;
        }
        this.TextBubble.gameObject.SetActive(nBubbleIndex != 0);
    }

    private void AnimBubble()
    {
        // Frame cycles through 0 to 4 at the speed in frames per second. The column is 3 -
        // floor(frame), so frame 1.7 gives column 2 and an x offset of 0.5 on the 4×4 sheet.
        this.m_fBubbleStoryAnimFrame = Mathf.Repeat(this.m_fBubbleStoryAnimFrame + Time.deltaTime * this.m_fBubbleStoryAnimSpeed, 4f);
        int nFrame = 3 - Mathf.Clamp(Mathf.FloorToInt(this.m_fBubbleStoryAnimFrame), 0, 4);
        this.TextBubble.renderer.material.SetTextureOffset("_MainTex", new Vector2((float)nFrame * 0.25f, (float)this.m_nBubbleStoryAnimIdx * 0.25f));
    }

    private void UpdateFastPos()
    {
        if (GameCamera.singleton)
        {
            // Needs the camera singleton. Start calls it again because OnEnable may run before the
            // camera exists.
            this.m_nFastPosOffset = Mathf.FloorToInt(GameCamera.GetFastPosWaterOffset(this._Human.position));
            this.m_nFastPos = GameCamera.singleton.DistanceToFastPos(this._Human.position.z);
        }
    }

    
    public virtual void OnCollected()
    {
        // Falls back to this object's position when _Human is missing, and projects it onto the
        // main plane for the effect and the stars.
        Vector3 collectPosition = (!this._Human) ? this.m_COTransform.position : this._Human.position;
        collectPosition = GameCamera.singleton.GetMainPlanePosition(collectPosition);
        if (this.CollectFxPrefab != null)
        {
            UnityEngine.Object.Instantiate(this.CollectFxPrefab, collectPosition, Quaternion.identity);
        }
        BonusManager.singleton.OnTournamentHumanRescued(this);
        if (this.VIP)
        {
            // The VIP reward needs the Promocje singleton. Stars equal the selected stage times
            // 50, so stage 3 gives 150.
            if(Promocje.singleton)
            {
                Promocje.singleton.VIPCollected();
                BonusManager.singleton.EmitStarsBold(collectPosition, GameSettings.SelectedStage * 50, 2f, false);
                Stage.singleton.AddExtraStageStars(GameSettings.SelectedStage * 50);
                if (Human.EventCollectedVip != null)
                {
                    Human.EventCollectedVip(this);
                }
            }
        }
        if (Human.onCollectedEvent != null)
        {
            Human.onCollectedEvent(this);
        }
    }

    private void ShowHuman(bool bShow)
    {
        // Acts only on change, so SetActive is not called every frame.
        if (this.m_bHumanVisible != bShow)
        {
            this.m_bHumanVisible = bShow;
            this._Human.gameObject.SetActive(this.m_bHumanVisible);
            if (ring)
            {
                ring.SetActive(m_bHumanVisible);
            }
        }
    }

    void _VIPCollected()
    {
    }

    public virtual void OnProgressStart()
    {
        this.m_COAudio.Play();
        if (this.sfxProgressStart)
        {
            this.m_COAudio.PlayOneShot(this.sfxProgressStart);
        }
        this.SetState(Human.eCollectHumanState.Collecting, false);
    }

    public void EvStartGame()
    {
    }

    private void EvMissionEnd()
    {
        // Only a human with a visible line or a pulsing ring is stopped; idle humans keep running.
        if (this.m_rendLine.enabled || this.outOfRangeTimer > 0f)
        {
            this.ShowRing(false);
            this.m_COAudio.Stop();
            base.enabled = false;
        }
    }

    [System.Serializable]
    public class GradientKey
    {
        public float time;
        public Color color;
    }

    public enum eCollectHumanState
    {
        None,
        Idle,
        Collecting,
        Angry,
        OutOfRange
    }
}
