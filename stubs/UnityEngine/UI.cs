// Stand-in for UnityEngine.UI: the graphics keep their state and build their vertices (nothing is
// drawn); buttons keep their interactable flag and sprite states.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct UIVertex
    {
        public Vector3 position;
        public Vector2 uv0;
        public Color color;
    }
}

namespace UnityEngine.UI
{
    /// <summary>Builds its vertices through OnFillVBO when enabled and when marked dirty, and keeps them.</summary>
    public class Graphic : MonoBehaviour
    {
        Color mColor = Color.white;
        /// <summary>The vertices of the last build.</summary>
        public List<UIVertex> vertices = new List<UIVertex>();

        public Color color { get { return mColor; } set { mColor = value; SetVerticesDirty(); } }

        public void SetVerticesDirty()
        {
            if (enabled && gameObject.activeInHierarchy) OnFillVBO(vertices);
        }

        internal override void OnBecameEnabled() { SetVerticesDirty(); }

        internal override void OnCloned() { vertices = new List<UIVertex>(vertices); }

        /// <summary>A quad over the rect.</summary>
        protected virtual void OnFillVBO(List<UIVertex> vbo)
        {
            vbo.Clear();
            Vector2 size = transform is RectTransform r ? r.sizeDelta : new Vector2(0, 0);
            float w = size.x / 2, h = size.y / 2;
            foreach (var p in new[] { new Vector3(-w, -h, 0), new Vector3(-w, h, 0), new Vector3(w, h, 0), new Vector3(w, -h, 0) })
                vbo.Add(new UIVertex { position = p, color = mColor });
        }
    }

    public class Image : Graphic
    {
        Sprite mSprite;
        public float fillAmount = 1;

        public Sprite sprite { get { return mSprite; } set { mSprite = value; SetVerticesDirty(); } }
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    [Serializable]
    public struct SpriteState
    {
        public Sprite highlightedSprite;
        public Sprite pressedSprite;
    }

    public class Button : MonoBehaviour
    {
        public bool interactable = true;
        public SpriteState spriteState;
    }
}
