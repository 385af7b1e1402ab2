/*
 * Records the local position and rotation of marked children into an AnimationClip. Initialize
 * finds the objects, clears the clip, samples them every _TimeInterval seconds and schedules
 * EndRecording after _RecordingTime; Update advances the clock used as the key time. EndRecording
 * writes the curves under paths relative to this object, stops sampling and disables the
 * component.
 */
using UnityEngine;

public class IDT_Recorder : MonoBehaviour
{
	public AnimationClip _Clip;
	public float _TimeInterval;
	public float _RecordingTime;
	public float _MinTranslation;
	public float _MinRotation;

	public bool _AutostartRecording;
	public float _ObjectsDensityOverride = 0;

	// Object info
	public class ObjectData
	{
		public Transform _RecordedObject;
		/// <summary>
		/// Seven curves: local position x, y, z, then local rotation quaternion x, y, z, w.
		/// </summary>
		public AnimationCurve[] _Curves;
	}

	private ObjectData[] _ObjectsToRecord;

	private float m_fTime;
	private int m_nKeysNum;

	// Use this for initialization
	void Start()
	{
		if (_AutostartRecording)
		{
			Initialize();
		}
	}

	// Update is called once per frame
	void Update()
	{
		m_fTime += Time.deltaTime;
	}

	void Initialize()
	{
		m_fTime = 0;
		m_nKeysNum = 0;

		SetData();

		_Clip.ClearCurves();

		foreach (ObjectData obj in _ObjectsToRecord)
		{
			// Create new animation curves for each recorded object
			obj._Curves = new AnimationCurve[] { new AnimationCurve(), new AnimationCurve(), new AnimationCurve(), new AnimationCurve(), new AnimationCurve(), new AnimationCurve(), new AnimationCurve() };
		}

		// SetKeys fires at once and then repeats; CancelInvoke in EndRecording stops both timers,
		// including when recording ends early from the button.
		InvokeRepeating("SetKeys", 0, _TimeInterval);
		Invoke("EndRecording", _RecordingTime);
	}

	void SetData()
	{
		IDT_RecordMe[] find_children = transform.GetComponentsInChildren<IDT_RecordMe>();

		//Fill with recorded objects and their animation containers
		_ObjectsToRecord = new ObjectData[find_children.Length];
		for(int i = 0; i < find_children.Length; i++)
		{
			if(_ObjectsDensityOverride > 0)
			{
				find_children[i].rigidbody.SetDensity(_ObjectsDensityOverride);
			}

			_ObjectsToRecord[i] = new ObjectData();
			_ObjectsToRecord[i]._RecordedObject = find_children[i].transform;
		}
	}

	void SetKeys()
	{
		foreach(ObjectData obj in _ObjectsToRecord)
		{
			SetKeyValue(obj._Curves[0], obj._RecordedObject.localPosition.x, 0);
			SetKeyValue(obj._Curves[1], obj._RecordedObject.localPosition.y, 0);
			SetKeyValue(obj._Curves[2], obj._RecordedObject.localPosition.z, 0);

			SetKeyValue(obj._Curves[3], obj._RecordedObject.localRotation.x, 1);
			SetKeyValue(obj._Curves[4], obj._RecordedObject.localRotation.y, 1);
			SetKeyValue(obj._Curves[5], obj._RecordedObject.localRotation.z, 1);
			SetKeyValue(obj._Curves[6], obj._RecordedObject.localRotation.w, 1);
		}
	}

	void SetKeyValue(AnimationCurve curve, float value, int type)
	{
		switch (type)
		{
			case 0: // Transform

				// A key is added when the channel moves past the threshold from its last key, not
				// from the last sample, so slow drift is keyed once it adds up: with 0.01 and a
				// last key of 1.00, 1.005 is skipped and 1.02 is keyed.
				if (curve.length == 0 || Mathf.Abs(value - curve.keys[curve.length-1].value) > _MinTranslation)
				{
					curve.AddKey(m_fTime, value);
					m_nKeysNum++;
				}		

				break;

			case 1: // Rotation
			
				if (curve.length == 0 || Mathf.Abs(value - curve.keys[curve.length-1].value) > _MinRotation)
				{
					curve.AddKey(m_fTime, value);
					m_nKeysNum++;
				}

				break;
		}
	}

	void EndRecording()
	{
		foreach (ObjectData obj in _ObjectsToRecord)
		{
			string _path = GetObjectPath(obj._RecordedObject);

			_Clip.SetCurve(_path, typeof(Transform), "localPosition.x", obj._Curves[0]);
			_Clip.SetCurve(_path, typeof(Transform), "localPosition.y", obj._Curves[1]);
			_Clip.SetCurve(_path, typeof(Transform), "localPosition.z", obj._Curves[2]);

			_Clip.SetCurve(_path, typeof(Transform), "localRotation.x", obj._Curves[3]);
			_Clip.SetCurve(_path, typeof(Transform), "localRotation.y", obj._Curves[4]);
			_Clip.SetCurve(_path, typeof(Transform), "localRotation.z", obj._Curves[5]);
			_Clip.SetCurve(_path, typeof(Transform), "localRotation.w", obj._Curves[6]);

			Debug.Log("Recorded " + _path);
		}

		AnimationEvent _animationEvent = new AnimationEvent();
		_animationEvent.time = m_fTime;

		_Clip.AddEvent(_animationEvent);

		CancelInvoke();

		// Disabling stops Update, which freezes the clock, and also stops OnGUI.
		enabled = false;

		Debug.Log("Recording Done! (" + m_nKeysNum.ToString() + " keys)");
	}

	private string GetObjectPath(Transform obj)
	{
		if (obj == transform)
			return "";

		string _path = obj.name;
		
		Transform parent = obj.parent;

		// Prepends each parent's name up to this object, giving the relative path that SetCurve
		// expects; the object must lie below this transform, which GetComponentsInChildren
		// ensures.
		while(parent != transform)
		{
			_path = parent.name + @"/" + _path;
			parent = parent.parent;
		}

		return _path;
	}

	void OnGUI()
	{
		// True while SetKeys repeats, so the button switches between Stop and Record.
		if (IsInvoking())
		{
			if (GUI.Button(new Rect(Screen.width / 2 - 64, Screen.height - 96, 128, 64), "■ Stop\n[" + m_fTime.ToString("#0.00") + "]"))
			{
				EndRecording();
			}
		}
		else
		{
			if (GUI.Button(new Rect(Screen.width / 2 - 64, Screen.height - 96, 128, 64), "● Record\n[" + m_fTime.ToString("#0.00") + "]"))
			{
				Initialize();
			}
		}
	}
}
