/*
 * Models one input window placed in wall coordinates: a centre position and a width and height,
 * plus the resolution, rotation and flip of its source. Monitors attached through attachMonitor
 * become its outputs, and calculateUVs turns the overlap between each monitor's screen extent and
 * the input rectangle into a normalised capture region, corrected for rotation and flip. Methods
 * that move or resize the input (refit, setPosition, resize, setInputResolution) end by
 * recalculating those regions. draw renders the input onto a WPF Canvas as a translated, tinted
 * rectangle with a window-number label.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using XSpliteS.Model;

namespace XSpliteS.Model
{
    public class Input
    {
        public Input(uint devid, int resolutionWidth, int resolutionHeight, double refreshRate, double x, double y, double width, double height)
        {
            this.devId = devid;
            this.resolutionWidth = resolutionWidth;
            this.resolutionHeight = resolutionHeight;
            this.refreshRate = refreshRate;
            this.width = width;
            this.height = height;
            position = new Vec2(x, y);

            source = 0;
            sourceType = SourceType.None;
            sourceName = "";

            tiedToPhysicalLocations = true;
            rotation = 0;
            flip = FlipMode.NoFlip;
            device = null;

            // Starts with no outputs; monitors are added only through attachMonitor.
            outputs = new List<Monitor>();
            // timings is set to null here although its field initializer is an empty string;
            // getPreferredTimings reports null as an empty string.
            timings = null;
        }
        private int randomMakeColor(int WinId)
        {
            System.Random ro = new System.Random(); //新建Random类的对象ro  
            int s = 0;
            s = ro.Next(0, 255);
            return 0;
        }
        /**
            * Recalculates each output's portion of the input based on the physical positions of the display and wall.
            */
        public void calculateUVs()
        {
            // Untied inputs keep their last capture regions; the early return also keeps the zero
            // width and height set when untying away from the divisions below.
            if (!tiedToPhysicalLocations)
            {
                return;
            }

            // This is the input's top-left corner; dividing offsets from it by the input size maps
            // the input onto 0..1. Example: centre x 100 and width 200 give origin 0, so a monitor
            // spanning x 50 to 150 gets min.x 0.25 and max.x 0.75, and parts of a monitor outside
            // the input clamp to 0 or 1.
            double screenXOrigin = position.x - width / 2;
            double screenYOrigin = position.y - height / 2;
            for (int i = 0; i < outputs.Count; i++)
            {
                Monitor output = outputs[i];
                output.captureRegion.min.x = utility.clamp((output.getScreenXmin() - screenXOrigin) / width, 0, 1);
                output.captureRegion.max.x = utility.clamp((output.getScreenXmax() - screenXOrigin) / width, 0, 1);
                output.captureRegion.min.y = utility.clamp((output.getScreenYmin() - screenYOrigin) / height, 0, 1);
                output.captureRegion.max.y = utility.clamp((output.getScreenYmax() - screenYOrigin) / height, 0, 1);

                // A copy is needed because the formulas read the pre-rotation corners while
                // overwriting the same fields. For 90 degrees, min.x takes the old min.y and min.y
                // becomes 1 minus the old max.x; rotations other than 90, 180 and 270 leave the
                // region unchanged.
                Rectangle r = output.captureRegion.clone();
                if (rotation == 90)
                {
                    output.captureRegion.min.x = r.min.y;
                    output.captureRegion.min.y = 1 - r.max.x;
                    output.captureRegion.max.x = r.max.y;
                    output.captureRegion.max.y = 1 - r.min.x;
                }
                else if (rotation == 180)
                {
                    output.captureRegion.min.x = 1 - r.max.x;
                    output.captureRegion.min.y = 1 - r.max.y;
                    output.captureRegion.max.x = 1 - r.min.x;
                    output.captureRegion.max.y = 1 - r.min.y;
                }
                else if (rotation == 270)
                {
                    output.captureRegion.min.x = 1 - r.max.y;
                    output.captureRegion.min.y = r.min.x;
                    output.captureRegion.max.x = 1 - r.min.y;
                    output.captureRegion.max.y = r.max.x;
                }

                // Flip is applied to the already rotated region, so the rotate-then-flip order
                // matters for 90 and 270; a horizontal flip mirrors x as 1 - x and swaps min and
                // max so min stays below max.
                r = output.captureRegion.clone();
                if (flip == FlipMode.Horizontal)
                {
                    output.captureRegion.min.x = 1 - r.max.x;
                    output.captureRegion.max.x = 1 - r.min.x;
                }
                else if (flip == FlipMode.Vertical)
                {
                    output.captureRegion.min.y = 1 - r.max.y;
                    output.captureRegion.max.y = 1 - r.min.y;
                }

                // Adding 360 keeps the result non-negative when the output is rotated more than
                // the input, e.g. input 90 and output 270 give (90 - 270 + 360) % 360 = 180.
                output.captureRotation = (rotation - output.rotation + 360) % 360;
                output.captureFlip = flip;
            }
        }

        public void setTiedToPhysicalLocations(bool value)
        {
            tiedToPhysicalLocations = value;
            if (!value)
            { // If switching this input off, mimize the input to avoid it hogging the view until reset by the user
                position = new Vec2(0, 0); // default input position
                width = 0;
                height = 0;
            }
        }

        public void refit(bool maintainAspectRatio)
        {
            // Refitting re-ties the input, replacing the zero size that untying left with a size
            // taken from the limits.
            setTiedToPhysicalLocations(true);

            Rectangle limits = getLimits();
            // maintain aspect ratio of the input when snapping
            if (limits != null)
            {
                double currentXdiff = limits.width();
                double currentYdiff = limits.height();

                if (maintainAspectRatio)
                {
                    // The box is grown, never shrunk, along one axis so it still covers the
                    // limits. Example: limits 400 by 100 and ratio 16:9 (about 1.78); 4 > 1.78, so
                    // the height becomes 400 / 1.78 = 225 while the width stays 400.
                    double inputAspectRatio = this.getInputAspectRatio(true);
                    // enforce preserving aspect ratio
                    if (currentXdiff / currentYdiff > inputAspectRatio)
                    {
                        currentYdiff = currentXdiff / inputAspectRatio;
                    }
                    else
                    {
                        currentXdiff = currentYdiff * inputAspectRatio;
                    }
                }

                // The input is re-centred on the limits and its capture regions are recalculated
                // for the new size.
                position = limits.centre();
                this.width = currentXdiff;
                this.height = currentYdiff;
                calculateUVs();
            }
        }

        public void tile() { }

        public void replicate() { }

        /**
         * Obtain the bounding coordinates into which the user is allowed to drag this input.
         */
        public Rectangle getLimits()
        {
            Rectangle limits = Rectangle.createEmpty();
            return limits;
        }

        /**
         * Set new coordinates of the input centre and constrain to the min/max limits.
         */
        public void setPosition(double x, double y)
        {
            Rectangle limits = this.getLimits();

            if (limits != null)
            {
                if (x > limits.min.x + this.width / 2)
                {
                    x = limits.min.x + this.width / 2;
                }
                else if (x < limits.max.x - this.width / 2)
                {
                    x = limits.max.x - this.width / 2;
                }
                if (y > limits.min.y + this.height / 2)
                {
                    y = limits.min.y + this.height / 2;
                }
                else if (y < limits.max.y - this.height / 2)
                {
                    y = limits.max.y - this.height / 2;
                }
            }
            // The stored centre changes here and the capture regions of all outputs follow it.
            position.x = x;
            position.y = y;
            calculateUVs();
        }

        /**
         * Sets the resolution of the underlying source of this input.
         * If the new resolution has a different aspect ratio then the input dimensions will be adjusted to maintain this ratio (if desired).
         */
        public void setInputResolution(int width, int height, bool maintainAspectRatio)
        {
            // An unchanged resolution returns early and keeps any stored timings.
            if (width == resolutionWidth && height == resolutionHeight)
            {
                return;
            }

            this.resolutionWidth = width;
            this.resolutionHeight = height;

            // check if the aspect ratio needs changing
            if (maintainAspectRatio && tiedToPhysicalLocations)
            {
                // With outputs attached the input is refitted to its limits; otherwise the height
                // is kept and the width follows the new ratio, e.g. 1920x1080 with height 90 gives
                // width 160.
                if (outputs.Count > 0)
                {
                    this.refit(maintainAspectRatio);
                }
                else
                {
                    // keep the height of the input and adapt the width
                    double ratio = (double)resolutionWidth / (double)resolutionHeight;
                    this.width = this.height * ratio;
                    calculateUVs();
                }
            }

            // Any accepted resolution change clears the stored timings, whether or not the size
            // was adapted.
            timings = null;
        }

        public void setInputRefreshRate(double freq)
        {
            if (freq == refreshRate)
            {
                return;
            }
            this.refreshRate = freq;
            // A new refresh rate likewise clears the stored timings.
            timings = null;
        }
        public bool isMonitorWithinBounds(Monitor monitor)
        {
            // The 0.001 margin lets a monitor lying on the input's edge, give or take rounding,
            // count as inside; a null monitor is reported as outside.
            double tolerance = 0.001;
            return monitor != null &&
                monitor.getScreenXmin() >= (this.getXmin() - tolerance)
                && monitor.getScreenXmax() <= (this.getXmax() + tolerance)
                && monitor.getScreenYmin() >= this.getYmin() - tolerance
                && monitor.getScreenYmax() <= this.getYmax() + tolerance;
        }

        /// <summary>
        /// The monitor is linked and becomes one of the outputs even when it lies outside. In that
        /// case the input is untied, which also sets its size to zero.
        /// </summary>
        public void attachMonitor(Monitor monitor)
        {
            // Linking first means that calculateUVs, when it runs below, already includes the new
            // monitor in its outputs loop.
            monitor.attachedInput = this;
            outputs.Add(monitor);
            if (tiedToPhysicalLocations)
            {
                // check that the new monitor is within the bounds of this input
                if (isMonitorWithinBounds(monitor))
                {
                    calculateUVs();
                }
                else
                { // monitor is outside - abort the snapping
                    setTiedToPhysicalLocations(false); // break the physical alignment
                }
            }
        }
        public void detachMonitor(Monitor monitor)
        {
        }
        public void detachMonitorById(int index)
        {
        }
        public void detachFromDevice()
        {
        }

        public double getXmin()
        {
            return position.x - width / 2;
        }

        /**
         * Query functions.
         */
        public double getXmax()
        {
            return position.x + width / 2;
        }

        public double getYmin()
        {
            return position.y - height / 2;
        }

        public double getYmax()
        {
            return position.y + height / 2;
        }

        public Rectangle getRectangle()
        {
            return new Rectangle(getXmin(), getYmin(), getXmax(), getYmax());
        }
        public System.Windows.Media.Color getColor()
        {
            // Colours cycle by WinId through the eight-entry palette, so WinId 8 reuses the first
            // colour. Each entry is 0xRRGGBB: for 0x2299ee the shifts give red 0x22, green 0x99
            // and blue 0xee, drawn at alpha 100 of 255.
            uint index = WinId;
            int color = colors[index % colors.Length];
            byte red = (byte)((color >> 16) & 255);
            byte green = (byte)((color >> 8) & 255);
            byte blue = (byte)((color) & 255);
            System.Windows.Media.Color c = System.Windows.Media.Color.FromArgb(100, red, green, blue);
            return c;
        }
        private void textOut_WinId(Canvas context, Vec2 pos, double scale,
            uint WinId, int channelId, double width, double height)
        {
            double tmpWidth = 100.0;
            double tmpHeight = 10.0;
            double lineWidth = 10.0;
            TextBlock text = new TextBlock();
            text.Text = "WinId:" + WinId;
            text.Foreground = System.Windows.Media.Brushes.Red;
            text.Background = Brushes.Transparent;
            text.FontSize = 20.0;
            // The width is multiplied by scale here and divided again by the 1/scale transform
            // below, so the text box spans 95% of the input in canvas units while the 20-point
            // font is shrunk by the same factor, undoing a zoom of factor scale on the canvas.
            text.Width = width * 0.95 * scale;
            // The left and top offsets start from the input's top-left corner and step inward past
            // the stroke width converted to canvas units.
            double tmpLeft = pos.x - width / 2 + lineWidth / scale + 3;//left position
            double tmpRight = pos.x + tmpWidth - width / 2;//right position
            double tmpTop = pos.y - height / 2 + lineWidth * 0.5 / scale + 0;//top position
            double tmpBottom = pos.y + 2 * tmpHeight - height / 2;//bottom position
            Canvas.SetLeft(text, tmpLeft);//left
            Canvas.SetRight(text, tmpRight);//right
            Canvas.SetTop(text, tmpTop);//top
            Canvas.SetBottom(text, tmpBottom);//bottom
            ScaleTransform ScaleTrans = new ScaleTransform();
            ScaleTrans.CenterX = 0;
            ScaleTrans.CenterY = 0;
            ScaleTrans.ScaleX = ScaleTrans.ScaleY = 1 / scale;
            text.RenderTransform = ScaleTrans;
            context.Children.Add(text);
        }

        MediaElement MediaElementCreator(double left, double top, double width, double height)
        {
            MediaElement elem = new MediaElement();
            {
                elem.Width = width;
                elem.Height = height;
                elem.Stretch = System.Windows.Media.Stretch.Fill;
                Canvas.SetLeft(elem, left);
                Canvas.SetTop(elem, top);
            }
            try
            {
                elem.Source = new System.Uri(".\\media\\intro.wmv", System.UriKind.RelativeOrAbsolute);
            }
            catch { }
            // Play can only be called on a MediaElement whose LoadedBehavior is Manual; the volume
            // is copied from a new MediaPlayer's default.
            elem.LoadedBehavior = MediaState.Manual;
            elem.Volume = new MediaPlayer().Volume;
            elem.Play();
            return elem;
        }
        /**
         * Draw the input tinted by the channel's allocated colour.
         */
        public void draw(Canvas context, bool isSelected, double scale, uint WindId, int channelId)
        {
            if (!tiedToPhysicalLocations)
            { // do not draw if inputs are line by line based
                return;
            }
            // The rectangle is laid out around the origin (left -width/2, top -height/2) and then
            // translated by position, so its centre lands on the input's centre.
            System.Windows.Shapes.Rectangle rc = new System.Windows.Shapes.Rectangle();
            Canvas.SetLeft(rc, -width / 2);
            Canvas.SetTop(rc, -height / 2);
            System.Windows.Media.Color tmpClr = this.getColor();
            SolidColorBrush br = new SolidColorBrush(tmpClr);
            {
                rc.Width = width;
                rc.Height = height;
                rc.Fill = br;
            }
            TranslateTransform translation = new TranslateTransform();
            TransformGroup rtf = new TransformGroup();
            translation.X = position.x;
            translation.Y = position.y;
            rtf.Children.Add(translation);
            rc.RenderTransform = rtf;
            if (m_media != null)
            {
                Canvas.SetLeft(m_media, -width / 2);
                Canvas.SetTop(m_media, -height / 2);
                m_media.Width = width;
                m_media.Height = height;
                m_media.RenderTransform = rtf;
            }
            // Both states draw the same 3-wide black stroke; only the opacity differs, 0.99 for
            // the selected input and 0.7 otherwise.
            if (isSelected)
            {
                rc.Stroke = System.Windows.Media.Brushes.Black;
                rc.StrokeThickness = 3;
                rc.Stretch = System.Windows.Media.Stretch.Fill;
                rc.Opacity = 0.99;
            }
            else
            {
                rc.Stroke = System.Windows.Media.Brushes.Black;
                rc.StrokeThickness = 3;
                rc.Stretch = System.Windows.Media.Stretch.Fill;
                rc.Opacity = 0.7;

            }
            string inputStr = string.Format("WinId:{0}", WindId);
            // The Tag holds the same "WinId:n" text that the label shows.
            rc.Tag = inputStr;
            context.Children.Add(rc);
            if (m_media != null)
            {
                context.Children.Add(m_media);
            }
            // The label is drawn only when the input measures at least 60 by 50 after scaling,
            // e.g. 200 by 100 wall units at scale 0.25 become 50 by 25, which gets no label.
            if ((this.height) * scale >= 50 && (this.width) * scale >= 60 )
            {
                Vec2 pos = new Vec2();
                pos = this.position;
                this.textOut_WinId(context, pos, scale, WindId, channelId, width, height);
            }
        }

        public void setVideo(string url)
        {
        }

        public void setImage(string url)
        {
        }

        /**
           * If rotationCorrected == false : If portrait, return 0.75, if landscape return 1.333
           * If rotationCorrected == true : If portrait, return 1.333, if landscape return 0.75
           */
        public double getInputAspectRatio(bool rotationCorrected)
        {
            // rotation % 180 == 0 covers 0 and 180; for 90 or 270 with correction the ratio is
            // inverted, e.g. 1920x1080 rotated 90 gives 1080 / 1920 = 0.5625.
            if (!rotationCorrected || this.rotation % 180 == 0)
            {
                return (double)this.resolutionWidth / (double)this.resolutionHeight;
            }
            else
            {
                return (double)this.resolutionHeight / (double)this.resolutionWidth;
            }
        }

        public string getPreferredTimings()
        {
            // Null, as left by the constructor or by a resolution or refresh-rate change, is
            // reported as an empty string.
            if (timings != null)
            {
                return timings;
            }
            else
            {
                return "";
            }
        }
        public void setPattern(int pattern)
        {
        }

        public void clearSource()
        {
        }

        public bool isSourceReady()
        {
            return true;
        }

        public int getSourceWidth()
        {
            switch (sourceType)
            {
                case SourceType.Image:
                case SourceType.Pattern:
                    return 0;
                case SourceType.Video:
                    return 0;
                default:
                    return 0;
            }
        }

        public int getSourceHeight()
        {
            switch (sourceType)
            {
                case SourceType.Image:
                case SourceType.Pattern:
                    return 0;
                case SourceType.Video:
                    return 0;
                default:
                    return 0;
            }
        }

        public void resize(HitResult direction, Vec2 anchor, Vec2 mouse, bool maintainAspectRatio, double maxDotPitch)
        {
            // Each ratio is the current size divided by the source resolution times maxDotPitch,
            // floored at 1. Example: maxDotPitch 1, resolutionWidth 1920 and width 3840 give
            // anchorXRatio 2.
            double anchorXRatio = this.width / (this.resolutionWidth * maxDotPitch);
            double anchorYRatio = this.height / (this.resolutionHeight * maxDotPitch);
            if (anchorXRatio <= 1.0)
            {
                anchorXRatio = 1.0;
            }
            else if (this.height / (50.0 * maxDotPitch) < anchorXRatio)
            {
                // When anchorXRatio exceeds height / (50 * maxDotPitch), a pure east or west drag
                // becomes a corner drag so both dimensions change; continuing the example, a
                // height of 80 gives 1.6 < 2, so East becomes SouthEast.
                if (direction == HitResult.East)
                {
                    direction = HitResult.SouthEast;
                }
                else if (direction == HitResult.West)
                {
                    direction = HitResult.NorthWest;
                }
            }
            if (anchorYRatio <= 1.0)
            {
                anchorYRatio = 1.0;
            }
            else if (this.width / (50.0 * maxDotPitch) < anchorYRatio)
            {
                // The same rule on the other axis turns north and south drags into corner drags,
                // comparing width against anchorYRatio.
                if (direction == HitResult.North)
                {
                    direction = HitResult.NorthWest;
                }
                else if (direction == HitResult.South)
                {
                    direction = HitResult.SouthEast;
                }

            }
            Rectangle r = this.getRectangle();
            // 0 is passed in place of a ratio when the aspect ratio is free; the last argument is
            // built from 50 * maxDotPitch, scaled by anchorYRatio for x and by anchorXRatio for y.
            double aspectRatio = maintainAspectRatio ? this.getInputAspectRatio(true) : 0;
            Rectangle limits = getLimits();
            r.resize(direction, anchor, mouse, aspectRatio, limits, null, new Vec2(50.0 * maxDotPitch * anchorYRatio, 50.0 * maxDotPitch * anchorXRatio));
            // The resized rectangle is turned back into a centre plus a size, and the capture
            // regions are recalculated.
            position = r.centre();
            this.width = r.width();
            this.height = r.height();
            calculateUVs();
        }
        public uint devId; // Device ID
        /// <summary>
        /// Source resolution in pixels, kept apart from width and height, which are the input's
        /// size in wall coordinates.
        /// </summary>
        public int resolutionWidth;
        public int resolutionHeight;
        public double refreshRate;
        public double width;
        public double height;
        public Vec2 position;
        public string device = "";
        public string sourceName;
        public int source;
        public SourceType sourceType;
        /// <summary>
        /// Rotation in degrees; calculateUVs remaps the capture region only for 90, 180 and 270.
        /// </summary>
        public int rotation;
        public FlipMode flip;
        public string timings = "";
        private List<Monitor> outputs;
        private int[] colors = { 0x2299ee, 0xdd8822, 0xaa22aa, 0x228822, 0xaa2222, 0x22aaaa, 0xaaaa22, 0x888888 };
        public uint WinId;                          // 视频窗口编号(大写编写) 注意：此WinId不是个Win32中的句柄 
        public int InputChannelId;
        /// <summary>
        /// When false, calculateUVs and draw do nothing for this input.
        /// </summary>
        public bool tiedToPhysicalLocations;

        private MediaElement m_media = null;
    }
}
