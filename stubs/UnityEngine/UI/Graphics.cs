// Stand-in for uGUI's graphics (UnityEngine.UI.Graphic, MaskableGraphic, Image, Text, VertexHelper): state only, nothing drawn.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class VertexHelper
    {
        public void Clear()
        {
        }
    }

    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Color m_Color = Color.white;
        [SerializeField] protected Material m_Material;
        [SerializeField] private bool m_RaycastTarget = true;

        public virtual Color color
        {
            get { return m_Color; }
            set
            {
                m_Color = value;
                SetVerticesDirty();
            }
        }

        public virtual Material material
        {
            get { return m_Material; }
            set
            {
                m_Material = value;
                SetMaterialDirty();
            }
        }

        public virtual bool raycastTarget
        {
            get { return m_RaycastTarget; }
            set { m_RaycastTarget = value; }
        }

        /// <summary>
        /// Empty here, as is SetVerticesDirty. Unity's Graphic queues itself with the canvas for a
        /// rebuild, so changing color, material or sprite redraws nothing in this stub.
        /// </summary>
        public virtual void SetMaterialDirty()
        {
        }

        public virtual void SetVerticesDirty()
        {
        }

        /// <summary>
        /// Leaves the mesh empty, where Unity's Graphic fills a quad covering its rect.
        /// </summary>
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private bool m_PreserveAspect;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set
            {
                m_Sprite = value;
                SetVerticesDirty();
            }
        }

        public bool preserveAspect
        {
            get { return m_PreserveAspect; }
            set { m_PreserveAspect = value; }
        }

        // Sizes the rect to the sprite's pixel size (one canvas unit per pixel).
        public void SetNativeSize()
        {
            RectTransform rt = transform as RectTransform;
            if (m_Sprite != null && rt != null)
            {
                rt.sizeDelta = m_Sprite.rect.size;
            }
        }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = "";

        public virtual string text
        {
            get { return m_Text; }
            set
            {
                m_Text = value;
                SetVerticesDirty();
            }
        }
    }
}
