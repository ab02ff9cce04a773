using UnityEngine;
using Object = UnityEngine.Object;
#if UNITY_EDITOR
using UnityEditor;
#endif
[ExecuteInEditMode]
[RequireComponent(typeof(LevelController))]
public class DeveloperTools : MonoBehaviour
{
    [System.NonSerialized]
    public LevelController levelRuler;

    public int CurIndex;
    public bool DistributeTags;
    
    public bool CopyTransform;

    public bool test;

    public Material DefaultMaterial;
    public Font DefaultFont;
    public Transform TransformCopyFrom;
    public Transform TransformCopyTo;

    void Awake()
    {
        TransformCopyFrom = null;
        TransformCopyTo = null;
        levelRuler = GetComponent<LevelController>();

    }

    void Update()
    {
		if (Input.GetKeyDown (KeyCode.RightArrow)) {
			CurIndex++;
		}

        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            CurIndex--;
        }
		RaycastHit h;
        if (Input.GetKeyDown(KeyCode.Slash) && Physics.Raycast(levelRuler.MainCameraTransform.position, levelRuler.MainCameraTransform.forward, out h, Mathf.Infinity, levelRuler.CollidableLayers))
        {
            if (h.collider.gameObject.GetComponent<DebugHelper>())
            {
                h.collider.gameObject.GetComponent<DebugHelper>().enabled = !h.collider.gameObject.GetComponent<DebugHelper>().enabled;
            }
            else
            {
                h.collider.gameObject.AddComponent<DebugHelper>();
            }
            h.collider.gameObject.GetComponent<DebugHelper>().Position = h.point - h.collider.transform.position;
        }
    }

    public GameObject[] GetSelAsList()
    {
#if UNITY_EDITOR
        Object[] d = Selection.GetFiltered(typeof(GameObject), SelectionMode.Unfiltered);
        if (d.GetLength(0) == 0)
        {
            return null;
        }

        GameObject[] newarr = new GameObject[d.GetLength(0)];
        for (int i = 0; i < d.GetLength(0); i++)
        {
            newarr[i] = d.GetValue(i) as GameObject;
        }

        return newarr;
#else

        return null;
#endif
    }




}
