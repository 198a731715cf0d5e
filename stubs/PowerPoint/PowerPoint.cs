// Stand-in for PowerPoint: the declarations that src/Microsoft/Office/Interop/PowerPoint lacks, and a
// small in-memory PowerPoint behind `new PowerPoint.Application()`: presentations holding slides, a
// paste that puts a shape of the copied object's width on the slide, the slide width from PageSetup.
// Written from the project's callers only. Nothing is drawn or saved.
namespace Microsoft.Office.Interop.PowerPoint
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using Core = Microsoft.Office.Core;

    [ComImport]
    [Guid("079a5e9e-862d-4282-85fd-9f6492058d3d")]
    public interface Collection : IEnumerable
    {
    }

    [ComImport]
    [Guid("d4abe2e6-4529-4ffa-9daa-a9a6d555db2c")]
    [CoClass(typeof(PowerPointApplication))]
    public interface Application : _Application
    {
    }

    [ComImport]
    [Guid("7bec51eb-1ad4-405f-a60b-d38f44142992")]
    public interface Presentation
    {
        Slides Slides { get; }

        PageSetup PageSetup { get; }
    }

    [ComImport]
    [Guid("d99d3723-fc43-4e8c-8c1f-427c4e4d8d82")]
    public interface Slide
    {
        Shapes Shapes { get; }

        CustomLayout CustomLayout { get; }

        void Select();
    }

    [ComImport]
    [Guid("6833891f-d770-47a9-b3fa-00a65ad0d273")]
    public interface CustomLayout
    {
        float Width { get; }
    }

    [ComImport]
    [Guid("e49a3dd1-adcd-45c1-aeb5-e14c1e917f4c")]
    public interface PageSetup
    {
        PpSlideSizeType SlideSize { get; set; }
    }

    /// <summary>
    /// The in-memory PowerPoint application and its presentations.
    /// </summary>
    public class PowerPointApplication : Application, Presentations
    {
        /// <summary>
        /// The name of the process-wide slot the stand-ins use as the clipboard: Excel's Copy and
        /// CopyPicture put the copied object there, a paste reads it.
        /// </summary>
        internal const string ClipboardSlot = "Office.Clipboard";

        private readonly List<Presentation> presentations = new List<Presentation>();

        public Presentations Presentations
        {
            get { return this; }
        }

        public string Name
        {
            get { return "PowerPoint"; }
        }

        /// <summary>
        /// Nothing is shown, so there is no window to bring to the front.
        /// </summary>
        public void Activate()
        {
        }

        public Presentation Add(Core.MsoTriState WithWindow)
        {
            Presentation presentation = new PowerPointPresentation();
            this.presentations.Add(presentation);
            return presentation;
        }

        public IEnumerator GetEnumerator()
        {
            return this.presentations.GetEnumerator();
        }
    }

    /// <summary>
    /// A presentation: its slides (1-based) and its page setup.
    /// </summary>
    public class PowerPointPresentation : Presentation, Slides, PageSetup
    {
        private readonly List<Slide> slides = new List<Slide>();

        public PowerPointPresentation()
        {
            this.SlideSize = PpSlideSizeType.ppSlideSizeOnScreen;
        }

        public Slides Slides
        {
            get { return this; }
        }

        public PageSetup PageSetup
        {
            get { return this; }
        }

        public int Count
        {
            get { return this.slides.Count; }
        }

        /// <summary>
        /// Setting the size sets the slide width in points; other sizes keep the last one.
        /// </summary>
        public PpSlideSizeType SlideSize
        {
            get { return this.slideSize; }
            set
            {
                this.slideSize = value;
                switch (value)
                {
                    case PpSlideSizeType.ppSlideSizeOnScreen:
                    case PpSlideSizeType.ppSlideSizeOnScreen16x9:
                        this.SlideWidth = 720;
                        break;
                }
            }
        }

        private PpSlideSizeType slideSize;

        internal float SlideWidth { get; private set; }

        /// <summary>
        /// Index is 1-based; the new slide goes there and later slides move up one.
        /// </summary>
        public Slide Add(int Index, PpSlideLayout Layout)
        {
            Slide slide = new PowerPointSlide(this);
            this.slides.Insert(Index - 1, slide);
            return slide;
        }

        public IEnumerator GetEnumerator()
        {
            return this.slides.GetEnumerator();
        }
    }

    /// <summary>
    /// A slide and its shapes; its layout is as wide as the presentation's slides.
    /// </summary>
    public class PowerPointSlide : Slide, Shapes, CustomLayout
    {
        private readonly PowerPointPresentation presentation;
        private readonly List<Shape> shapes = new List<Shape>();

        public PowerPointSlide(PowerPointPresentation presentation)
        {
            this.presentation = presentation;
        }

        public Shapes Shapes
        {
            get { return this; }
        }

        public CustomLayout CustomLayout
        {
            get { return this; }
        }

        public float Width
        {
            get { return this.presentation.SlideWidth; }
        }

        /// <summary>
        /// Nothing is shown, so there is no view to select the slide in.
        /// </summary>
        public void Select()
        {
        }

        /// <summary>
        /// Puts a shape of the copied object's width at the top-left of the slide.
        /// </summary>
        public ShapeRange PasteSpecial(PpPasteDataType DataType, Core.MsoTriState DisplayAsIcon, string IconFileName, int IconIndex, string IconLabel, Core.MsoTriState Link)
        {
            dynamic copied = AppDomain.CurrentDomain.GetData(PowerPointApplication.ClipboardSlot);
            if (copied == null)
            {
                throw new InvalidOperationException("The clipboard is empty.");
            }
            PowerPointShape shape = new PowerPointShape { Width = Convert.ToSingle(copied.Width) };
            this.shapes.Add(shape);
            return new PowerPointShapeRange(new List<Shape> { shape });
        }

        public IEnumerator GetEnumerator()
        {
            return this.shapes.GetEnumerator();
        }
    }

    /// <summary>
    /// Shapes picked out of a slide; the index is 1-based.
    /// </summary>
    public class PowerPointShapeRange : ShapeRange
    {
        private readonly List<Shape> shapes;

        public PowerPointShapeRange(List<Shape> shapes)
        {
            this.shapes = shapes;
        }

        public Shape this[object Index]
        {
            get { return this.shapes[Convert.ToInt32(Index) - 1]; }
        }

        public IEnumerator GetEnumerator()
        {
            return this.shapes.GetEnumerator();
        }
    }

    public class PowerPointShape : Shape
    {
        public float Left { get; set; }

        public float Top { get; set; }

        public float Width { get; set; }
    }
}
