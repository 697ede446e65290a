// Stands in for Unity's UI: canvas, canvas groups, images, buttons and the event system's raycast.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine
{
    public class Canvas : Behaviour { }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
        public bool interactable = true, blocksRaycasts = true;
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
        public float fillAmount = 1;
        /// <summary>
        /// Empty in this stub, unlike Unity, where it resizes the RectTransform to the sprite's
        /// pixel size.
        /// </summary>
        public void SetNativeSize() { }
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour
    {
        static EventSystem cur;
        /// <summary>
        /// Created on first use in this stub, while Unity returns the scene's active event system,
        /// or null when there is none.
        /// </summary>
        public static EventSystem current => cur ??= new EventSystem();

        // The active objects with an enabled Image whose screen rect (position ± sizeDelta / 2) holds the point,
        // where every CanvasGroup above lets raycasts through.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            Vector2 at = eventData.position;
            foreach (GameObject g in Engine.SceneObjects())
            {
                Image image = g.GetComponent<Image>();
                if (image == null || !image.isActiveAndEnabled || !(g.transform is RectTransform rt) || rt.sizeDelta == Vector2.zero) continue;
                Vector2 d = (Vector2)rt.position - at;
                if (Mathf.Abs(d.x) > rt.sizeDelta.x / 2 || Mathf.Abs(d.y) > rt.sizeDelta.y / 2) continue;
                bool blocked = false;
                for (Transform t = rt; t != null; t = t.parent)
                {
                    CanvasGroup cg = t.GetComponent<CanvasGroup>();
                    if (cg != null && !cg.blocksRaycasts) blocked = true;
                }
                if (!blocked) raycastResults.Add(new RaycastResult { gameObject = g });
            }
        }
    }

    public class PointerEventData
    {
        public Vector2 position;
        public PointerEventData(EventSystem eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }
}
