/*
 * Plays sprite-sheet clips by moving the material's main texture offset to the cell of the current
 * frame. Clips run in array order, each repeating a random number of loops drawn from its range,
 * and _EndAnimAction decides what follows the last clip. Update steps one frame whenever the
 * clip's frame time has passed; Play and Reset let other code resume or restart.
 */
using UnityEngine;

public class ZALNORIA_SpriteAnimations : MonoBehaviour {
    public enum EAnimEndAction { NOTHING, DISABLE, LOOP }

    [System.Serializable]
    public class FrameClipData
    {
        public int[] _Frames;
        public string _Name = string.Empty;
        public int _MinLoops = 1;
        public int _MaxLoops = 1;
        public float _FrameTime = 0.1f;

        [HideInInspector]
        public int _Loops = 1;
    }
	public FrameClipData[] _Clips;
	public int _FramesX = 1;
	public int _FramesY = 1;
	public bool _Autoplay = true;
	public EAnimEndAction _EndAnimAction = EAnimEndAction.LOOP;
	
	private float _NextFrameAt = 1f;
	protected float _ScaleX = 1f;
	protected float _ScaleY = 1f;
	protected int _CurrentFrame;
    private int _CurrentFrameIndex;
    private int _ClipIndex;
    private int _ClipLoop;

    protected virtual void Start()
    {
        if (_Clips.Length == 0 || _Clips[_ClipIndex]._Frames.Length == 0)
        {
            Debug.LogWarning("Empty clips detected!");
            enabled = false;
            return;
        }

		_ScaleX = 1f/_FramesX;
		_ScaleY = 1f/_FramesY;
		_NextFrameAt = Time.time + _Clips[_ClipIndex]._FrameTime;
        _CurrentFrame = _Clips[_ClipIndex]._Frames[0];

        for (int iClip = 0; iClip < _Clips.Length; iClip++)
        {
            if (_Clips[iClip]._Frames == null || _Clips[iClip]._Frames.Length == 0)
            {
                Debug.LogWarning("Empty clips detected!");
                enabled = false;
                return;
            }

            // Random.Range with ints excludes the maximum, so MinLoops 1 and MaxLoops 3 give 1 or
            // 2 loops; equal bounds give that value.
            _Clips[iClip]._Loops = Random.Range(_Clips[iClip]._MinLoops, _Clips[iClip]._MaxLoops);
        }
		
        MoveTexture();
    }
	
	private void Update ()
	{
		if(!_Autoplay)
			return;

        if (_Clips.Length == 0 || _Clips[_ClipIndex]._Frames.Length == 0)
            return;
		
		if(Time.time > _NextFrameAt)
		{
            // The loop count rises when the index reaches the last frame: with 4 frames and _Loops
            // 1, frames 0,1,2,3 play and the next step moves to the following clip.
            if (_ClipLoop < _Clips[_ClipIndex]._Loops)
            {
                ++_CurrentFrameIndex;

                _CurrentFrameIndex %= _Clips[_ClipIndex]._Frames.Length;

                if (_CurrentFrameIndex == _Clips[_ClipIndex]._Frames.Length - 1)
                    ++_ClipLoop;
            }
            else
            {
                _ClipLoop = 0;
                // Rerolls this clip's loop count before leaving it, for its next turn.
                _Clips[_ClipIndex]._Loops = Random.Range(_Clips[_ClipIndex]._MinLoops, _Clips[_ClipIndex]._MaxLoops);
                _ClipIndex++;
                _CurrentFrameIndex = 0;   
            }

            if (_ClipIndex >= _Clips.Length)
            {
                switch (_EndAnimAction)
                {
                    // Reset clears _Autoplay, so the animation stops on the first frame of the
                    // first clip.
                    case EAnimEndAction.NOTHING:
                        Reset();
                        break;

                    case EAnimEndAction.DISABLE:
                        // Holds the last frame of the last clip and disables the component.
                        _ClipIndex = _Clips.Length - 1;
                        _CurrentFrameIndex = _Clips[_ClipIndex]._Frames.Length - 1;
                        enabled = false;
                        break;

                    case EAnimEndAction.LOOP:
						_ClipIndex = 0;
						_CurrentFrameIndex = 0;
                        _Clips[_ClipIndex]._Loops = Random.Range(_Clips[_ClipIndex]._MinLoops, _Clips[_ClipIndex]._MaxLoops);
                        break;
                }                
            }

            _CurrentFrame = _Clips[_ClipIndex]._Frames[_CurrentFrameIndex];
            _NextFrameAt = Time.time + _Clips[_ClipIndex]._FrameTime;
            MoveTexture();
		}
	}

    protected virtual void MoveTexture()
	{
        // Frame numbers run row by row: in a 4 by 2 sheet, frame 5 is column 1, row 1, giving
        // offset (0.25, 0.5).
        float ScaleX = _CurrentFrame % _FramesX * _ScaleX;
        float ScaleY = _CurrentFrame / _FramesX % _FramesY * _ScaleY;

        renderer.material.mainTextureOffset = new Vector2(ScaleX, ScaleY);
	}
	
	private void OnDestroy()
	{
		if (renderer != null)
			Destroy(renderer.material);
	}
	
	public void Play()
	{   
		// Resumes from the current frame without resetting counters.
		_Autoplay = true;
	}
	
	public void Reset(bool play = false)
	{   
		_Autoplay = play;
		_CurrentFrameIndex = 0;
        _ClipIndex = 0;
        _ClipLoop = 0;
		// The first frame is held a full frame time; Reset does not call MoveTexture.
		_NextFrameAt = Time.time + _Clips[_ClipIndex]._FrameTime;
        _CurrentFrame = _Clips[_ClipIndex]._Frames[0];
	}
}
