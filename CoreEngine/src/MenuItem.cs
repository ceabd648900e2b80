/*
 * A menu entry drawn through its ObjectTextureInfo base, carrying a name, a selection callback and
 * a value of type T for that callback. Highlighting swaps the base Texture between the normal and
 * highlight textures.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Core.Engine
{
    public delegate void MenuItemSelected<T>(T data);
    public class MenuItem<T> : ObjectTextureInfo
    {
        public MenuItem(string name, Texture2D normalTexture, Texture2D highlightTexture,
               Vector2 position, Vector2 origin, bool selected,
               MenuItemSelected<T> menuAction, float scale)
            :
        base(normalTexture, position, origin, 0, scale)
        {
            Name = name;
            // The name is also written onto the normal texture object itself, which any other
            // holder of that texture will see.
            normalTexture.Name = name;
            NormalTexture = normalTexture;
            HighlightTexture = highlightTexture;

            Highlighted = highlighted;
            SelectAction = menuAction;
            IsSelectable = true;

            // Applying the selected flag sets both the field and the texture that is drawn.
            SetHighlighted(selected);
        }
        
        public string Name 
        {
            get;
            set;
        }

        public Texture2D NormalTexture
        {
            get;
            set;
        }

        public Texture2D HighlightTexture
        {
            get;
            set;
        }

        public MenuItemSelected<T> SelectAction
        {
            get;
            set;
        }

        public T Data
        {
            get;
            set;
        }

        public bool IsSelectable
        {
            get;
            set;
        }
        
        private bool highlighted;
        public bool Highlighted
        {
            get
            {
                return highlighted;
            }
            set
            {
                SetHighlighted(value);
            }
        }

        /// <summary>
        /// Every highlight change, including the constructor's, goes through here so the field and
        /// the drawn texture stay in step.
        /// </summary>
        protected void SetHighlighted(bool state)
        {
            highlighted = state;
            if (highlighted)
            {
                Texture = HighlightTexture;
            }
            else
            {
                Texture = NormalTexture;
            }
        }
    }
}
