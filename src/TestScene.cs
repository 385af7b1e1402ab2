/*
 * Provides an on-screen panel for loading the scene with objects to test rendering cost. Each row
 * shows a count and buttons that instantiate or destroy diffuse, transparent and second
 * transparent prefabs, kept in one list per kind, and an Animate toggle makes Update spin the
 * diffuse objects.
 */
using UnityEngine;
using System.Collections.Generic;

public class TestScene : MonoBehaviour 
{

    public GameObject DPrefab;
    public GameObject TPrefab;
    public GameObject T2Prefab;


    private bool animate = false;

    private List<GameObject> Dlist = new List<GameObject>();
    private List<GameObject> Tlist = new List<GameObject>();
    private List<GameObject> T2list = new List<GameObject>();





	// Use this for initialization
	void Start () {
	
        if(QualityManager._Selected == null)
        {
            // A 60 frame cap is set only when no quality setting has been selected.
            Application.targetFrameRate = 60;
        }
	
	}
	
	// Update is called once per frame
	void Update () {
	
        if(animate)
        {
            for (int i = 0; i != Dlist.Count; ++i)
            {
                // Fixed degrees per frame, so the spin speed follows the frame rate.
                Dlist[i].transform.Rotate(0.1f, 0.2f, 0.3f);
            }
        }


	}

    void OnGUI()
    {
        // Doubles every GUI control's size and position.
        GUI.matrix = Matrix4x4.Scale(2*Vector3.one);

        GUILayout.BeginVertical();

        GUILayout.BeginHorizontal();
        GUILayout.Label("Diffuse Object = " + Dlist.Count);
        GUILayout.Space(100);
        if(GUILayout.Button("++++++"))
        {
            // Adds ten at a time, each within a radius-3 sphere around the origin and facing a
            // random direction.
            for (int i = 0; i != 10; ++i)
            {
                GameObject tmp = Instantiate(DPrefab) as GameObject;
                tmp.transform.position = Random.insideUnitSphere * 3;
                tmp.transform.rotation = Quaternion.LookRotation(Random.onUnitSphere);
                Dlist.Add(tmp);
            }
        }
        GUILayout.FlexibleSpace();
        if (GUILayout.Button("------"))
        {
            // Removes up to ten from the end, stopping quietly when the list runs out.
            for (int i = 0; i != 10; ++i)
            {
                if (Dlist.Count > 0)
                {
                    // Destroy and RemoveAt go together so the list keeps matching the scene
                    // objects.
                    Destroy(Dlist[Dlist.Count-1]);
                    Dlist.RemoveAt(Dlist.Count - 1);
                }
            }
        }
        GUILayout.Space(100);
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Label("Transparent Object = " + Tlist.Count);
        GUILayout.Space(100);
        if (GUILayout.Button("++++++"))
        {
            // Transparent objects are added one per click at the prefab's own position, turned a
            // random 0 to 1000 degrees about Z.
            GameObject tmp = Instantiate(TPrefab) as GameObject;
            tmp.transform.rotation = Quaternion.AngleAxis(Random.value * 1000, Vector3.forward);
            Tlist.Add(tmp);
        }
        GUILayout.FlexibleSpace();
        if (GUILayout.Button("------"))
        {
            if (Tlist.Count > 0)
            {
                Destroy(Tlist[Tlist.Count - 1]);
                Tlist.RemoveAt(Tlist.Count - 1);
            }
        }
        GUILayout.Space(100);
        GUILayout.EndHorizontal();




        GUILayout.BeginHorizontal();
        GUILayout.Label("Transparent2 Object = " + T2list.Count);
        GUILayout.Space(100);
        if (GUILayout.Button("++++++"))
        {
            GameObject tmp = Instantiate(T2Prefab) as GameObject;
            tmp.transform.rotation = Quaternion.AngleAxis(Random.value * 1000, Vector3.forward);
            T2list.Add(tmp);
        }
        GUILayout.FlexibleSpace();
        if (GUILayout.Button("------"))
        {
            // Removal takes the newest object and does nothing on an empty list.
            if (T2list.Count > 0)
            {
                Destroy(T2list[T2list.Count - 1]);
                T2list.RemoveAt(T2list.Count - 1);
            }
        }
        GUILayout.Space(100);
        GUILayout.EndHorizontal();






        GUILayout.BeginHorizontal();

        if(GUILayout.Button("Animate"))
        {
            // Toggles only the diffuse rotation in Update.
            animate = !animate;
        }
        
        GUILayout.EndHorizontal();


        GUILayout.EndVertical();

    }


}
