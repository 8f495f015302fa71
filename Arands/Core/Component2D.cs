using System;
using System.Text;
using Arands.Util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Arands.Core
{
    /// <summary>A component drawn by its screen's SpriteBatch pass.</summary>
    public interface IDrawable2D
    {
        byte Alpha { get; set; }
        bool Visible { get; set; }
        void Draw();
    }

    /// <summary>
    /// An image on the screen. Size and Position are in screen-height units with the origin at
    /// the screen centre (y down), so Size (16/9, 1) fills a 16:9 screen; Pivot is the point of
    /// the image (0..1) placed at Position. UVRect is (left, top, right, bottom) in 0..1, zero
    /// for the whole texture.
    /// </summary>
    public class OverlayImageSettings : ComponentSettings
    {
        public string TextureName;
        public Vector2 Size;
        public Vector2 Position;
        public Vector2 Pivot = new Vector2(0.5f);
        public Vector4 UVRect;
        public Color Tint = Color.White;
        public byte Alpha = 255;
        public bool Visible = true;

        public OverlayImageSettings()
        {
            ClassName = "Arands.Core.Component2DSprite";
        }
    }

    /// <summary>A progress bar: the bar texture is drawn to Amount of its width under a border.</summary>
    public class LevelBarSettings : OverlayImageSettings
    {
        public string BorderTextureName;
        public Vector4 BorderUVRect;

        public LevelBarSettings()
        {
            ClassName = "Arands.Core.LevelBarSprite";
        }
    }

    /// <summary>
    /// A text. Position is the top left of its box (screen-height units, origin at the centre);
    /// the text is aligned in the box when Size is set. FontScreenHeight is the line height.
    /// </summary>
    public class OverlayTextSettings : ComponentSettings
    {
        public string Text = "";
        public string FontName;
        public Vector2 FontScreenHeight = new Vector2(0.05f);
        public Vector2 Position;
        public Vector2 Size;
        public HorizontalAlignment AlignH;
        public VerticalAlignment AlignV;
        public Color Tint = Color.White;

        public OverlayTextSettings()
        {
            ClassName = "Arands.Core.Component2DText";
        }
    }

    /// <summary>
    /// Tracks a press with the pointer (the mouse, which is also the touch): a click is a press
    /// that starts and ends inside the rectangle.
    /// </summary>
    internal class ClickArea
    {
        internal bool Pressed;

        internal void Update(Rectangle rect, int border, bool active, Action<Vector2> mouseDown, Action<Vector2> clicked)
        {
            Vector2 p = new Vector2(Input.MouseX, Input.MouseY);
            rect.Inflate(border, border);
            bool inside = active && rect.Contains(p);
            if (Input.ButtonJustDownGeneric(ButtonGeneric.MouseLeft))
            {
                Pressed = inside;
                if (inside && mouseDown != null)
                    mouseDown(p);
            }
            else if (!Input.ButtonDownGeneric(ButtonGeneric.MouseLeft))
            {
                bool click = Pressed && inside;
                Pressed = false;
                if (click && clicked != null)
                    clicked(p);
            }
        }
    }

    /// <summary>
    /// An image component. Offset is the pixel position (from the top left) of the pivot; Scale
    /// multiplies the size from the settings.
    /// </summary>
    public class Component2DSprite : Component, IDrawable2D
    {
        protected Vector2 offset;
        protected Vector2 scale = Vector2.One;

        public Texture2D Texture { get; set; }
        public byte Alpha { get; set; }
        public bool Visible { get; set; }
        public float RotRadians { get; set; }
        public Vector2 Offset { get { return offset; } set { offset = value; } }
        public Vector2 Scale { get { return scale; } set { scale = value; } }
        public new OverlayImageSettings Settings { get { return (OverlayImageSettings)base.Settings; } }
        public Color Tint { get { return Settings.Tint; } set { Settings.Tint = value; } }

        /// <summary>Drawn size in pixels.</summary>
        public Vector2 Size { get { return Settings.Size * PixelsPerUnit(this) * scale; } }

        public Rectangle DestRect
        {
            get
            {
                Vector2 size = Size;
                Vector2 topLeft = offset - Settings.Pivot * size;
                return new Rectangle((int)topLeft.X, (int)topLeft.Y, (int)size.X, (int)size.Y);
            }
        }

        public override void ApplySettings(ComponentSettings settings)
        {
            base.ApplySettings(settings);
            OverlayImageSettings s = Settings;
            Texture = LoadTexture(s.TextureName);
            Alpha = s.Alpha;
            Visible = s.Visible;
            offset = ScreenPixels(this, s.Position);
        }

        public virtual void Draw()
        {
            if (Texture == null)
                return;
            Rectangle source = Source(Texture, Settings.UVRect);
            Vector2 sourceSize = new Vector2(source.Width, source.Height);
            Engine.Instance.SpriteBatch.Draw(Texture, offset, source, Faded(Tint, Alpha), RotRadians,
                Settings.Pivot * sourceSize, Size / sourceSize, SpriteEffects.None, DrawDepth);
        }

        internal static Texture2D LoadTexture(string name)
        {
            return string.IsNullOrEmpty(name) ? null : Engine.Instance.Content.Load<Texture2D>(name);
        }

        internal static Rectangle Source(Texture2D texture, Vector4 uv)
        {
            if (uv == Vector4.Zero)
                return texture.Bounds;
            return new Rectangle((int)(uv.X * texture.Width), (int)(uv.Y * texture.Height),
                (int)((uv.Z - uv.X) * texture.Width), (int)((uv.W - uv.Y) * texture.Height));
        }

        /// <summary>The tint with the alpha scaled, for the screens' non-premultiplied blending.</summary>
        internal static Color Faded(Color tint, byte alpha)
        {
            return new Color(tint.R, tint.G, tint.B, (byte)(tint.A * alpha / 255));
        }

        internal static float PixelsPerUnit(Component c)
        {
            return c.ParentScreen != null ? c.ParentScreen.PixelsPerUnit : Engine.Instance.ScreenHeight;
        }

        /// <summary>Screen units (origin at the centre) to pixels from the top left.</summary>
        internal static Vector2 ScreenPixels(Component c, Vector2 units)
        {
            Engine e = Engine.Instance;
            return new Vector2(e.ScreenWidth, e.ScreenHeight) * 0.5f + units * PixelsPerUnit(c);
        }
    }

    public class ClickableSprite : Component2DSprite
    {
        internal readonly ClickArea click = new ClickArea();

        public Action<Vector2> ClickedAction;
        public int ExtraClickBorder { get; set; }

        public override void Update()
        {
            base.Update();
            click.Update(DestRect, ExtraClickBorder, Enabled && Visible, null, ClickedAction);
        }
    }

    /// <summary>A clickable sprite drawn smaller while it is pressed.</summary>
    public class ClickableDepressSprite : ClickableSprite
    {
        public override void Draw()
        {
            Vector2 normal = scale;
            if (click.Pressed)
                scale *= 0.9f;
            base.Draw();
            scale = normal;
        }
    }

    /// <summary>A bar filled to Amount (0..1) over BackgroundColor, under the border image.</summary>
    public class LevelBarSprite : Component2DSprite
    {
        Texture2D border;

        public float Amount { get; set; }
        public Color BackgroundColor { get; set; } = Color.Transparent;

        public override void ApplySettings(ComponentSettings settings)
        {
            base.ApplySettings(settings);
            LevelBarSettings s = settings as LevelBarSettings;
            border = s == null ? null : LoadTexture(s.BorderTextureName);
        }

        public override void Draw()
        {
            SpriteBatch batch = Engine.Instance.SpriteBatch;
            Rectangle dest = DestRect;
            if (Texture != null)
            {
                Rectangle source = Source(Texture, Settings.UVRect);
                if (BackgroundColor.A > 0)
                    batch.Draw(Texture, dest, source, Faded(BackgroundColor, Alpha), 0, Vector2.Zero, SpriteEffects.None, DrawDepth);
                float amount = MathHelper.Clamp(Amount, 0, 1);
                source.Width = (int)(source.Width * amount);
                dest.Width = (int)(dest.Width * amount);
                batch.Draw(Texture, dest, source, Faded(Tint, Alpha), 0, Vector2.Zero, SpriteEffects.None, DrawDepth);
            }
            if (border != null)
                batch.Draw(border, DestRect, Source(border, ((LevelBarSettings)Settings).BorderUVRect),
                    Faded(Color.White, Alpha), 0, Vector2.Zero, SpriteEffects.None, DrawDepth);
        }
    }

    /// <summary>
    /// A text component. Position is the pixel top left of the text and Scale the font's scale
    /// to pixels; Builder holds the text, so it can be changed without garbage.
    /// </summary>
    public class Component2DText : Component, IDrawable2D
    {
        Vector2 textSize;

        public StringBuilder Builder { get; } = new StringBuilder();
        public SpriteFont Font { get; private set; }
        public Vector2 Position { get; set; }
        public Vector2 Scale { get; set; }
        public Color Tint { get; set; }
        public byte Alpha { get; set; }
        public bool Visible { get; set; }

        /// <summary>
        /// Setting the text keeps it aligned as the settings say: centred or right-aligned text
        /// keeps its centre or right edge.
        /// </summary>
        public string Text
        {
            get { return Builder.ToString(); }
            set
            {
                float oldWidth = textSize.X * Scale.X;
                Builder.Clear().Append(value);
                UpdateDestRectSize();
                OverlayTextSettings s = Settings as OverlayTextSettings;
                float align = s == null || s.AlignH == HorizontalAlignment.Left ? 0 : s.AlignH == HorizontalAlignment.Center ? 0.5f : 1;
                Position += new Vector2((oldWidth - textSize.X * Scale.X) * align, 0);
            }
        }

        public Rectangle DestRect
        {
            get { return new Rectangle((int)Position.X, (int)Position.Y, (int)(textSize.X * Scale.X), (int)(textSize.Y * Scale.Y)); }
        }

        public override void ApplySettings(ComponentSettings settings)
        {
            base.ApplySettings(settings);
            OverlayTextSettings s = (OverlayTextSettings)settings;
            float unit = Component2DSprite.PixelsPerUnit(this);
            Font = Engine.Instance.Content.Load<SpriteFont>(s.FontName);
            Scale = s.FontScreenHeight * unit / Font.LineSpacing;
            Tint = s.Tint;
            Alpha = 255;
            Visible = true;
            Builder.Clear().Append(s.Text);
            UpdateDestRectSize();

            Vector2 size = textSize * Scale;
            Vector2 box = s.Size * unit;
            Vector2 pos = Component2DSprite.ScreenPixels(this, s.Position);
            if (box.X > 0)
                pos.X += (box.X - size.X) * (s.AlignH == HorizontalAlignment.Left ? 0 : s.AlignH == HorizontalAlignment.Center ? 0.5f : 1);
            if (box.Y > 0)
                pos.Y += (box.Y - size.Y) * (s.AlignV == VerticalAlignment.Top ? 0 : s.AlignV == VerticalAlignment.Center ? 0.5f : 1);
            Position = pos;
        }

        public void ClearBuilder()
        {
            Builder.Clear();
        }

        public void AppendNumber(int n)
        {
            Builder.Append(n);
        }

        /// <summary>Measures the text again after Builder was changed.</summary>
        public void UpdateDestRectSize()
        {
            textSize = Font.MeasureString(Builder);
        }

        public override void Update()
        {
            base.Update();
            UpdateDestRectSize();
        }

        /// <summary>Extra scale about the text's centre when drawn.</summary>
        protected virtual float DrawScale
        {
            get { return 1; }
        }

        public virtual void Draw()
        {
            Vector2 half = textSize * 0.5f;
            Engine.Instance.SpriteBatch.DrawString(Font, Builder, Position + half * Scale, Component2DSprite.Faded(Tint, Alpha),
                0, half, Scale * DrawScale, SpriteEffects.None, DrawDepth);
        }
    }

    /// <summary>A text that pulses while it is the selected menu item.</summary>
    public class AnimatedText : Component2DText
    {
        internal bool Highlighted;

        public bool AnimationEnabled { get; set; } = true;

        protected virtual bool Animating
        {
            get { return Highlighted; }
        }

        protected override float DrawScale
        {
            get { return AnimationEnabled && Animating ? 1 + 0.06f * (float)Math.Sin(Engine.Instance.TimeTotal * 8) : 1; }
        }
    }

    /// <summary>
    /// A text button: ClickedAction gets the release position of a click on it, MouseDownAction
    /// the position of a press. A button texture set with SetButtonTexture is drawn behind it.
    /// </summary>
    public class ClickableAnimatedText : AnimatedText
    {
        internal readonly ClickArea click = new ClickArea();
        Texture2D buttonTexture, buttonPressedTexture;

        public Action<Vector2> ClickedAction;
        public Action<Vector2> MouseDownAction;
        public int ExtraClickBorder { get; set; }
        public bool AnimateWhenMouseDown { get; set; } = true;
        public bool DrawButtonBorder { get; set; } = true;

        protected override bool Animating
        {
            get { return base.Animating || (AnimateWhenMouseDown && click.Pressed); }
        }

        public void SetButtonTexture(Texture2D normal, Texture2D pressed)
        {
            buttonTexture = normal;
            buttonPressedTexture = pressed;
        }

        public override void Update()
        {
            base.Update();
            click.Update(DestRect, ExtraClickBorder, Enabled && Visible, MouseDownAction, ClickedAction);
        }

        public override void Draw()
        {
            Texture2D button = click.Pressed ? buttonPressedTexture : buttonTexture;
            if (DrawButtonBorder && button != null)
            {
                Rectangle r = DestRect;
                r.Inflate(ExtraClickBorder, ExtraClickBorder);
                Engine.Instance.SpriteBatch.Draw(button, r, null, Component2DSprite.Faded(Color.White, Alpha), 0, Vector2.Zero, SpriteEffects.None, DrawDepth);
            }
            base.Draw();
        }
    }
}
