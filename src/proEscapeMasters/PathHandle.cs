/*
 * Collects path points from each child of the path transform. For each child it stores the
 * transform, its position and its SavePath component, with v2pos filled from the world position.
 * GetPoint exposes the SavePath list. Outside the Windows editor the points are deactivated after
 * they are read. RemoveAtAll destroys every point object and clears all three lists, after which
 * GetPoint returns null.
 */
using UnityEngine;
using System.Collections.Generic;
namespace proEscapeMasters
{
    public class PathHandle
    {
        private MainMono Com;
        private List<Transform> list;
        private List<Vector2> listPos;
        private List<SavePath> listPath;

        public void SetCom(MainMono com)
        {
            Com = com;
        }

        public void Init(Transform map)
        {
            __Init(map);
        }

        public void RemoveAtAll()
        {
            __RemoveAtAll();
        }

        public List<SavePath> GetPoint()
        {
            return listPath;
        }

        private void __Init(Transform path)
        {
            if (path != null)
            {
                list = new List<Transform>();
                listPos = new List<Vector2>();
                listPath = new List<SavePath>();

                foreach (Transform single in path)
                {
                    list.Add(single);
                    listPos.Add(single.position);

                    // Each child must carry SavePath; otherwise GetComponent returns null and
                    // setting v2pos throws.
                    SavePath newPath = single.GetComponent<SavePath>();
                    // The implicit conversion from Vector3 to Vector2 drops z.
                    newPath.v2pos = single.position;
                    listPath.Add(newPath);

                    // Runs after the positions are read, so they are still captured. In the
                    // Windows editor the points stay visible.
                    if (Application.platform != RuntimePlatform.WindowsEditor)
                       single.gameObject.SetActive(false);
                }
            }
        }

        private void __RemoveAtAll()
        {
            if (list != null)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    MainManager.Instance.DestroyObj(list[i].gameObject);
                }
            }
            list = null;
            listPos = null;
            listPath = null;
        }
    }

    public class SavePath : MonoBehaviour
    {
        public Vector2 v2pos;
        /// <summary>
        /// Not read in this class; callers of GetPoint receive it with each point.
        /// </summary>
        public float intRange=2f;
    }

}
