// Stand-in for the phone SDK's pictures (System.Windows.Media.Imaging) through SkiaSharp:
// decoding, copying, rendering an element tree, JPEG encoding and turning.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using PhoneStandIn;
using SkiaSharp;

namespace System.Windows.Media.Imaging
{
    public abstract class BitmapSource : ImageSource
    {
        internal SKBitmap Bitmap;
        public int PixelWidth { get { return Bitmap == null ? 0 : Bitmap.Width; } }
        public int PixelHeight { get { return Bitmap == null ? 0 : Bitmap.Height; } }

        /// <summary>Decodes a whole encoded picture into 32-bit premultiplied pixels; null when it can't.</summary>
        internal static SKBitmap Decode(byte[] data)
        {
            using (var codec = SKCodec.Create(new MemoryStream(data)))
                return codec == null ? null : SKBitmap.Decode(codec, codec.Info.WithColorType(SKImageInfo.PlatformColorType).WithAlphaType(SKAlphaType.Premul));
        }
    }

    public sealed class BitmapImage : BitmapSource
    {
        public BitmapImage() { }

        /// <summary>Loads a picture file of the app's output folder; a failure leaves the image empty.</summary>
        public BitmapImage(Uri uriSource)
        {
            string name = uriSource.OriginalString;
            string folder = Path.GetDirectoryName(Application.Current?.GetType().Assembly.Location ?? "");
            string path = name.StartsWith("file:", StringComparison.OrdinalIgnoreCase) ? uriSource.LocalPath
                : Path.Combine(string.IsNullOrEmpty(folder) ? AppContext.BaseDirectory : folder, name.TrimStart('/'));
            try { Bitmap = File.Exists(path) ? Decode(File.ReadAllBytes(path)) : null; }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException) { Bitmap = null; }
            if (Bitmap == null) PhoneDevice.Print("image failed: " + name);
        }

        /// <summary>Decodes the whole stream from its start at once, replacing the pixels.</summary>
        public void SetSource(Stream streamSource)
        {
            if (streamSource == null) throw new ArgumentNullException(nameof(streamSource));
            if (streamSource.CanSeek) streamSource.Position = 0;
            var data = new MemoryStream();
            streamSource.CopyTo(data);
            Bitmap = Decode(data.ToArray()) ?? throw new InvalidOperationException("The stream does not hold a picture that can be decoded.");
        }
    }

    public sealed class WriteableBitmap : BitmapSource
    {
        internal WriteableBitmap(SKBitmap bitmap) { Bitmap = bitmap; }
        public WriteableBitmap(BitmapSource source) { Bitmap = source.Bitmap?.Copy(); }
        public WriteableBitmap(UIElement element, Transform transform) { Bitmap = Renderer.Render(element as FrameworkElement ?? throw new ArgumentException("Only a framework element can be rendered.", nameof(element))); }
    }

    public static class Extensions
    {
        /// <summary>Scales to the target size and writes a JPEG; transparent areas become black.</summary>
        public static void SaveJpeg(this WriteableBitmap bitmap, Stream targetStream, int targetWidth, int targetHeight, int orientation, int quality)
        {
            if (targetWidth <= 0 || targetHeight <= 0) throw new ArgumentOutOfRangeException(nameof(targetWidth), "The JPEG size must be at least 1x1.");
            using (var target = new SKBitmap(targetWidth, targetHeight, SKColorType.Rgba8888, SKAlphaType.Opaque))
            using (var canvas = new SKCanvas(target))
            {
                canvas.Clear(SKColors.Black);
                if (bitmap.Bitmap != null)
                    using (var image = SKImage.FromBitmap(bitmap.Bitmap)) canvas.DrawImage(image, SKRect.Create(targetWidth, targetHeight), Renderer.Sampling);
                if (!target.Encode(targetStream, SKEncodedImageFormat.Jpeg, Math.Clamp(quality, 0, 100)))
                    throw new InvalidOperationException("The picture could not be encoded as JPEG.");
            }
        }
    }

    public static class WriteableBitmapExtensions
    {
        /// <summary>A new bitmap turned clockwise by 90, 180 or 270 degrees; other angles give a copy.</summary>
        public static WriteableBitmap Rotate(this WriteableBitmap bmp, int angle)
        {
            var source = bmp.Bitmap;
            angle = (angle % 360 + 360) % 360;
            if (source == null || angle % 90 != 0 || angle == 0) return new WriteableBitmap(bmp);
            var result = angle == 180 ? new SKBitmap(source.Width, source.Height) : new SKBitmap(source.Height, source.Width);
            using (var canvas = new SKCanvas(result))
            {
                canvas.Clear(SKColors.Transparent);
                canvas.Translate(angle == 270 ? 0 : result.Width, angle == 90 ? 0 : result.Height);
                canvas.RotateDegrees(angle);
                canvas.DrawBitmap(source, 0, 0);
            }
            return new WriteableBitmap(result);
        }
    }

    // Draws an element tree: margins and horizontal alignment place the children, nothing else lays out.
    // Collapsed descendants are skipped; panels and scroll viewers clip their children to their box.
    static class Renderer
    {
        internal static readonly SKSamplingOptions Sampling = new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.Linear);

        // The root's size: its own or the nearest parent's Width/Height, else the extent of its content.
        internal static SKBitmap Render(FrameworkElement root)
        {
            var extent = Extent(root);
            float w = Up(root, e => e.Width, extent.Width), h = Up(root, e => e.Height, extent.Height);
            var bitmap = new SKBitmap(Math.Max(1, (int)Math.Round(w)), Math.Max(1, (int)Math.Round(h)));
            using (var canvas = new SKCanvas(bitmap))
            {
                canvas.Clear(SKColors.Transparent);
                Draw(canvas, root, SKRect.Create(w, h), w);
            }
            return bitmap;
        }

        static float Up(FrameworkElement e, Func<FrameworkElement, double> size, float fallback)
        {
            for (; e != null; e = e.Parent as FrameworkElement) if (!double.IsNaN(size(e))) return (float)size(e);
            return fallback;
        }

        // An element's own size: set size, picture or text size, else the extent of its children.
        static SKSize Extent(FrameworkElement e)
        {
            var own = Own(e, float.PositiveInfinity);
            if (own.HasValue) return own.Value;
            float w = 0, h = 0;
            foreach (var child in e.ChildElements)
                if (child is FrameworkElement c && c.Visibility != Visibility.Collapsed)
                {
                    var size = Extent(c);
                    w = Math.Max(w, (float)c.Margin.Left + size.Width);
                    h = Math.Max(h, (float)c.Margin.Top + size.Height);
                }
            return new SKSize(double.IsNaN(e.Width) ? w : (float)e.Width, double.IsNaN(e.Height) ? h : (float)e.Height);
        }

        // The size of an element that doesn't take its parent's size; null for the others.
        static SKSize? Own(FrameworkElement e, float wrapWidth)
        {
            float w = (float)e.Width, h = (float)e.Height;
            if (e is Image image)
            {
                var pixels = (image.Source as BitmapSource)?.Bitmap;
                float pw = pixels == null ? 0 : pixels.Width, ph = pixels == null ? 0 : pixels.Height;
                if (float.IsNaN(w) && float.IsNaN(h)) return new SKSize(pw, ph);
                return new SKSize(float.IsNaN(w) ? (ph == 0 ? 0 : h * pw / ph) : w, float.IsNaN(h) ? (pw == 0 ? 0 : w * ph / pw) : h);
            }
            if (e is TextBlock text && (float.IsNaN(w) || float.IsNaN(h)))
            {
                var layout = new TextLayout(text, float.IsNaN(w) ? wrapWidth : w);
                return new SKSize(float.IsNaN(w) ? layout.Width : w, float.IsNaN(h) ? layout.Height : h);
            }
            return float.IsNaN(w) || float.IsNaN(h) ? (SKSize?)null : new SKSize(w, h);
        }

        // A child's box inside its parent's box: at its margin, or centred or right-aligned.
        static SKRect Place(FrameworkElement c, SKRect parent)
        {
            var m = c.Margin;
            var size = Own(c, parent.Width - (float)(m.Left + m.Right))
                ?? new SKSize(double.IsNaN(c.Width) ? parent.Width : (float)c.Width, double.IsNaN(c.Height) ? parent.Height : (float)c.Height);
            float x = c.HorizontalAlignment == HorizontalAlignment.Center ? parent.Left + (parent.Width - size.Width) / 2 + (float)m.Left
                : c.HorizontalAlignment == HorizontalAlignment.Right ? parent.Right - size.Width - (float)m.Right
                : parent.Left + (float)m.Left;
            return SKRect.Create(x, parent.Top + (float)m.Top, size.Width, size.Height);
        }

        static SKColor ColorOf(Brush brush)
        {
            var c = (brush as SolidColorBrush)?.Color ?? Colors.Transparent;
            return new SKColor(c.R, c.G, c.B, c.A);
        }

        // Draws an element into its box; wrap is the width that a TextBlock without Width wraps in.
        static void Draw(SKCanvas canvas, FrameworkElement element, SKRect box, float wrap)
        {
            int saved = canvas.Save();
            var fill = (element as Panel)?.Background ?? (element as Rectangle)?.Fill;
            if (fill != null)
                using (var paint = new SKPaint { Color = ColorOf(fill) }) canvas.DrawRect(box, paint);
            if (element is Line line && line.Stroke != null)
                using (var pen = new SKPaint { Color = ColorOf(line.Stroke), Style = SKPaintStyle.Stroke, StrokeWidth = (float)line.StrokeThickness, IsAntialias = true })
                    canvas.DrawLine(box.Left + (float)line.X1, box.Top + (float)line.Y1, box.Left + (float)line.X2, box.Top + (float)line.Y2, pen);
            if (element is Image image) DrawImage(canvas, image, box);
            if (element is TextBlock text)
                new TextLayout(text, double.IsNaN(text.Width) ? wrap : (float)text.Width).Draw(canvas, box, text.Foreground == null ? SKColors.Black : ColorOf(text.Foreground));
            if (element is Panel || element is ScrollViewer) canvas.ClipRect(box);
            foreach (var child in element.ChildElements)
                if (child is FrameworkElement c && c.Visibility != Visibility.Collapsed)
                    Draw(canvas, c, Place(c, box), box.Width - (float)(c.Margin.Left + c.Margin.Right));
            canvas.RestoreToCount(saved);
        }

        // Stretch None: pixel size at the top-left; Fill: the box; Uniform(ToFill): fit (fill) keeping aspect, centred.
        static void DrawImage(SKCanvas canvas, Image image, SKRect box)
        {
            var pixels = (image.Source as BitmapSource)?.Bitmap;
            if (pixels == null || pixels.Width == 0 || pixels.Height == 0) return;
            float sx = box.Width / pixels.Width, sy = box.Height / pixels.Height;
            float scale = image.Stretch == Stretch.None ? 1 : image.Stretch == Stretch.Uniform ? Math.Min(sx, sy) : Math.Max(sx, sy);
            var dest = image.Stretch == Stretch.Fill ? box : SKRect.Create(box.Left, box.Top, pixels.Width * scale, pixels.Height * scale);
            if (image.Stretch == Stretch.Uniform || image.Stretch == Stretch.UniformToFill)
                dest.Offset((box.Width - dest.Width) / 2, (box.Height - dest.Height) / 2);
            canvas.Save();
            canvas.ClipRect(box);
            using (var picture = SKImage.FromBitmap(pixels)) canvas.DrawImage(picture, dest, Sampling);
            canvas.Restore();
        }
    }

    // A TextBlock's lines, wrapped and measured, with a typeface per run of characters; each line is
    // drawn with its top at the box top (plus padding), one font spacing below the previous one.
    sealed class TextLayout
    {
        static readonly ConcurrentDictionary<(string, int, int), SKTypeface> fallbacks = new ConcurrentDictionary<(string, int, int), SKTypeface>();
        readonly TextBlock block;
        readonly SKTypeface face;
        readonly bool bold;
        readonly float ascent, spacing;
        readonly List<string> lines = new List<string>();

        internal TextLayout(TextBlock block, float wrapWidth)
        {
            this.block = block;
            bold = block.FontWeight.Weight >= 700;
            face = SKTypeface.FromFamilyName(block.FontFamily?.Source, bold ? SKFontStyle.Bold : SKFontStyle.Normal) ?? SKTypeface.Default;
            using (var font = Font(face)) { ascent = -font.Metrics.Ascent; spacing = font.Spacing; }
            float padding = (float)(block.Padding.Left + block.Padding.Right), limit = wrapWidth - padding + 0.01f;
            string text = (block.Text ?? "").Replace("\r", "");
            if (text.EndsWith("\n")) text = text.Substring(0, text.Length - 1);
            foreach (var paragraph in text.Length == 0 ? new string[0] : text.Split('\n'))
            {
                string rest = paragraph;
                while (block.TextWrapping == TextWrapping.Wrap && rest.Length > 1 && Measure(rest) > limit)
                {
                    int fit = 1;
                    while (fit < rest.Length && Measure(rest.Substring(0, fit + 1)) <= limit) fit++;
                    int space = rest.LastIndexOf(' ', fit), cut = space > 0 ? space : fit;
                    lines.Add(rest.Substring(0, cut));
                    rest = rest.Substring(space > 0 ? cut + 1 : cut);
                }
                lines.Add(rest);
            }
            Width = padding;
            foreach (var line in lines) Width = Math.Max(Width, Measure(line) + padding);
        }

        internal float Width { get; }
        internal float Height { get { return lines.Count * spacing + (float)(block.Padding.Top + block.Padding.Bottom); } }

        // A font of the size; a fallback typeface without a bold face is emboldened when bold is asked for.
        SKFont Font(SKTypeface typeface) { return new SKFont(typeface, (float)block.FontSize) { Embolden = bold && !typeface.IsBold }; }

        // Splits text into runs that one typeface can draw: the TextBlock's where it has the glyph,
        // else one that the font manager finds for the character (none found: the current one).
        IEnumerable<(string Text, SKTypeface Face)> Runs(string text)
        {
            int start = 0;
            var current = face;
            for (int i = 0; i < text.Length; i += char.IsSurrogatePair(text, i) ? 2 : 1)
            {
                int c = char.IsSurrogatePair(text, i) ? char.ConvertToUtf32(text, i) : text[i];
                var next = face.ContainsGlyph(c) ? face : current.ContainsGlyph(c) ? current : Fallback(c) ?? current;
                if (next == current) continue;
                if (i > start) yield return (text.Substring(start, i - start), current);
                start = i;
                current = next;
            }
            if (text.Length > start) yield return (text.Substring(start), current);
        }

        SKTypeface Fallback(int c)
        {
            return fallbacks.GetOrAdd((face.FamilyName, face.FontWeight, c), k => SKFontManager.Default.MatchCharacter(face.FamilyName, face.FontStyle, null, c));
        }

        // The width of one line of text; with a canvas, also draws it with its baseline at y.
        float Measure(string text, SKCanvas canvas = null, float x = 0, float y = 0, SKPaint paint = null)
        {
            float width = 0;
            foreach (var run in Runs(text))
                using (var font = Font(run.Face))
                {
                    canvas?.DrawText(run.Text, x + width, y, font, paint);
                    width += font.MeasureText(run.Text);
                }
            return width;
        }

        internal void Draw(SKCanvas canvas, SKRect box, SKColor color)
        {
            using (var paint = new SKPaint { Color = color, IsAntialias = true })
                for (int i = 0; i < lines.Count; i++)
                    Measure(lines[i], canvas, box.Left + (float)block.Padding.Left, box.Top + (float)block.Padding.Top + ascent + i * spacing, paint);
        }
    }
}
