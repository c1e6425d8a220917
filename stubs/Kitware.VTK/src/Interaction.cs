// Stand-in written for this project for Kitware ActiViz (Kitware.VTK): interaction, widgets,
// pickers, 2D actors, text and the WinForms RenderWindowControl that the 3D views call. No mouse
// reaches a render window and nothing is drawn: pickers hit nothing, coordinates are returned
// unconverted (there is no projection), and text has no measured size.
using System;
using System.Runtime.InteropServices;

namespace Kitware.VTK
{
    public class vtkRenderWindowInteractor : vtkObject
    {
        private vtkInteractorObserver _interactorStyle = new vtkInteractorStyle();
        private readonly int[] _eventPosition = new int[2];
        internal vtkRenderWindow RenderWindow;

        public vtkRenderWindow GetRenderWindow() => RenderWindow;

        public void SetInteractorStyle(vtkInteractorObserver style)
        {
            _interactorStyle = style;
            Modified();
        }

        public vtkInteractorObserver GetInteractorStyle() => _interactorStyle;

        /// <summary>
        /// Nothing ever writes the event position in this stub, so it is always (0, 0); VTK gives
        /// the display position of the last event.
        /// </summary>
        public int[] GetEventPosition() => (int[])_eventPosition.Clone();
    }

    public class vtkInteractorObserver : vtkObject
    {
        private vtkRenderWindowInteractor _interactor;
        private int _enabled;

        public void SetInteractor(vtkRenderWindowInteractor interactor)
        {
            _interactor = interactor;
            Modified();
        }

        public void SetEnabled(int enabled)
        {
            // Only the flag is kept: nothing is observed or drawn, and no interactor has to be set
            // first, whereas VTK widgets report an error when enabled without one.
            _enabled = enabled;
            Modified();
        }

        public void On() => SetEnabled(1);

        public void Off() => SetEnabled(0);

        public void EnabledOn() => SetEnabled(1);
    }

    public class vtkInteractorStyle : vtkInteractorObserver
    {
        /// <summary>0: no interaction is going on (VTKIS_NONE); no mouse reaches this stand-in.</summary>
        public int GetState() => 0;

        public virtual void OnMouseMove()
        {
        }
    }

    public class vtkInteractorStyleTrackballCamera : vtkInteractorStyle
    {
        public static new vtkInteractorStyleTrackballCamera New() => new vtkInteractorStyleTrackballCamera();

        public static vtkInteractorStyleTrackballCamera SafeDownCast(vtkObjectBase o) => o as vtkInteractorStyleTrackballCamera;
    }

    /// <summary>A point in one of VTK's coordinate systems.</summary>
    public class vtkCoordinate : vtkObject
    {
        private int _coordinateSystem;
        private readonly double[] _value = new double[3];

        public void SetCoordinateSystemToViewport()
        {
            _coordinateSystem = 2;
            Modified();
        }

        public void SetCoordinateSystemToWorld()
        {
            _coordinateSystem = 4;
            Modified();
        }

        public void SetValue(double x, double y) => SetValue(x, y, 0);

        public void SetValue(double x, double y, double z)
        {
            _value[0] = x;
            _value[1] = y;
            _value[2] = z;
            Modified();
        }

        /// <summary>No view is projected in this stand-in: the value comes back unconverted.</summary>
        public double[] GetComputedWorldValue(vtkViewport viewport) => (double[])_value.Clone();

        /// <summary>No view is projected in this stand-in: the value comes back unconverted.</summary>
        public int[] GetComputedViewportValue(vtkViewport viewport) => new[] { (int)_value[0], (int)_value[1] };
    }

    public class vtkWidgetRepresentation : vtkProp
    {
    }

    public class vtkBorderRepresentation : vtkWidgetRepresentation
    {
        private readonly vtkCoordinate _positionCoordinate = new vtkCoordinate();
        private readonly vtkCoordinate _position2Coordinate = new vtkCoordinate();
        private int _showBorder = 2;
        private readonly double[] _borderColor = { 1, 1, 1 };
        private float _borderThickness = 1;
        private readonly int[] _minimumSize = { 1, 1 };
        private readonly vtkProperty2D _borderProperty = new vtkProperty2D();

        public static new vtkBorderRepresentation New() => new vtkBorderRepresentation();

        public vtkProperty2D GetBorderProperty() => _borderProperty;

        public vtkCoordinate GetPositionCoordinate() => _positionCoordinate;

        public vtkCoordinate GetPosition2Coordinate() => _position2Coordinate;

        public void SetPosition(double x, double y) => _positionCoordinate.SetValue(x, y);

        public void SetPosition2(double x, double y) => _position2Coordinate.SetValue(x, y);

        public void SetShowBorderToOff()
        {
            _showBorder = 0;
            Modified();
        }

        public void SetBorderColor(double r, double g, double b)
        {
            _borderColor[0] = r;
            _borderColor[1] = g;
            _borderColor[2] = b;
            Modified();
        }

        public void SetBorderThickness(float thickness)
        {
            _borderThickness = thickness;
            Modified();
        }

        public void SetMinimumSize(int x, int y)
        {
            _minimumSize[0] = x;
            _minimumSize[1] = y;
            Modified();
        }
    }

    public class vtkAbstractWidget : vtkInteractorObserver
    {
        internal vtkWidgetRepresentation WidgetRep;

        public vtkWidgetRepresentation GetRepresentation() => WidgetRep;
    }

    public class vtkBorderWidget : vtkAbstractWidget
    {
        private bool _selectable = true;
        private bool _resizable = true;

        public static new vtkBorderWidget New() => new vtkBorderWidget();

        public void SetRepresentation(vtkBorderRepresentation representation)
        {
            WidgetRep = representation;
            Modified();
        }

        /// <summary>The widget's representation; a default one is made when none is set.</summary>
        public vtkBorderRepresentation GetBorderRepresentation() =>
            (vtkBorderRepresentation)(WidgetRep ?? (WidgetRep = new vtkBorderRepresentation()));

        public void SelectableOff()
        {
            _selectable = false;
            Modified();
        }

        public void ResizableOff()
        {
            _resizable = false;
            Modified();
        }
    }

    public class vtkTextWidget : vtkBorderWidget
    {
        private vtkTextActor _textActor;

        public static new vtkTextWidget New() => new vtkTextWidget();

        public void SetTextActor(vtkTextActor actor)
        {
            _textActor = actor;
            Modified();
        }

        public vtkTextActor GetTextActor() => _textActor;
    }

    public class vtkOrientationMarkerWidget : vtkInteractorObserver
    {
        private vtkProp _orientationMarker;
        private readonly double[] _outlineColor = { 0.34, 0.4, 0.6 };
        private readonly double[] _viewport = { 0, 0, 0.2, 0.2 };
        private int _interactive = 1;

        public static new vtkOrientationMarkerWidget New() => new vtkOrientationMarkerWidget();

        public void SetOrientationMarker(vtkProp marker)
        {
            _orientationMarker = marker;
            Modified();
        }

        public void SetOutlineColor(double r, double g, double b)
        {
            _outlineColor[0] = r;
            _outlineColor[1] = g;
            _outlineColor[2] = b;
            Modified();
        }

        public void SetViewport(double minX, double minY, double maxX, double maxY)
        {
            _viewport[0] = minX;
            _viewport[1] = minY;
            _viewport[2] = maxX;
            _viewport[3] = maxY;
            Modified();
        }

        public void InteractiveOff()
        {
            _interactive = 0;
            Modified();
        }
    }

    public class vtkAbstractPicker : vtkObject
    {
        /// <summary>Nothing is drawn, so a pick never hits anything: returns 0.</summary>
        public virtual int Pick(double selectionX, double selectionY, double selectionZ, vtkRenderer renderer) => 0;
    }

    public class vtkAbstractPropPicker : vtkAbstractPicker
    {
        public vtkProp GetViewProp() => null;
    }

    public class vtkPropPicker : vtkAbstractPropPicker
    {
    }

    public class vtkPicker : vtkAbstractPropPicker
    {
        public double[] GetMapperPosition() => new double[3];
    }

    public class vtkCellPicker : vtkPicker
    {
        public int[] GetCellIJK() => new int[3];
    }

    public class vtkVolumePicker : vtkCellPicker
    {
    }

    public class vtkProperty2D : vtkObject
    {
        private readonly double[] _color = { 1, 1, 1 };
        private float _lineWidth = 1;

        public void SetColor(double r, double g, double b)
        {
            _color[0] = r;
            _color[1] = g;
            _color[2] = b;
            Modified();
        }

        public void SetLineWidth(float width)
        {
            _lineWidth = width;
            Modified();
        }
    }

    public class vtkMapper2D : vtkAbstractMapper
    {
    }

    public class vtkPolyDataMapper2D : vtkMapper2D
    {
        public static new vtkPolyDataMapper2D New() => new vtkPolyDataMapper2D();
    }

    public class vtkActor2D : vtkProp
    {
        private vtkMapper2D _mapper;
        private vtkProperty2D _property;
        private readonly int[] _displayPosition = new int[2];

        public static new vtkActor2D New() => new vtkActor2D();

        public void SetMapper(vtkMapper2D mapper)
        {
            _mapper = mapper;
            Modified();
        }

        public vtkProperty2D GetProperty() => _property ?? (_property = new vtkProperty2D());

        public void SetDisplayPosition(int x, int y)
        {
            _displayPosition[0] = x;
            _displayPosition[1] = y;
            Modified();
        }
    }

    public class vtkTextProperty : vtkObject
    {
        private readonly double[] _color = { 1, 1, 1 };
        private int _bold;
        private int _italic;
        private int _fontFamily;
        private string _fontFile;
        private int _fontSize = 12;

        public void SetColor(double r, double g, double b)
        {
            _color[0] = r;
            _color[1] = g;
            _color[2] = b;
            Modified();
        }

        public double[] GetColor() => (double[])_color.Clone();

        public void SetBold(int bold)
        {
            _bold = bold;
            Modified();
        }

        public void ItalicOn()
        {
            _italic = 1;
            Modified();
        }

        public void ItalicOff()
        {
            _italic = 0;
            Modified();
        }

        public void SetFontFamily(int family)
        {
            _fontFamily = family;
            Modified();
        }

        public void SetFontFamilyToArial() => SetFontFamily(0);

        public int GetFontFamily() => _fontFamily;

        /// <summary>VTK's names of its font families (VTK_ARIAL 0 ... VTK_FONT_FILE 4).</summary>
        public string GetFontFamilyAsString()
        {
            switch (_fontFamily)
            {
                case 0: return "Arial";
                case 1: return "Courier";
                case 2: return "Times";
                case 4: return "File";
                default: return "Unknown";
            }
        }

        public void SetFontFile(string fontFile)
        {
            _fontFile = fontFile;
            Modified();
        }

        public string GetFontFile() => _fontFile;

        public void SetFontSize(int size)
        {
            _fontSize = size;
            Modified();
        }

        public int GetFontSize() => _fontSize;
    }

    public class vtkTexturedActor2D : vtkActor2D
    {
    }

    public class vtkTextActor : vtkTexturedActor2D
    {
        private string _input;
        private vtkTextProperty _textProperty;

        public static new vtkTextActor New() => new vtkTextActor();

        public void SetInput(string input)
        {
            _input = input;
            Modified();
        }

        public string GetInput() => _input;

        public vtkTextProperty GetTextProperty() => _textProperty ?? (_textProperty = new vtkTextProperty());

        /// <summary>Text is not measured in this stand-in: the font size stays and is returned.</summary>
        public int SetConstrainedFontSize(vtkViewport viewport, int targetWidth, int targetHeight) => GetTextProperty().GetFontSize();
    }

    public class vtkTextRenderer : vtkObject
    {
        private static readonly vtkTextRenderer Instance = new vtkTextRenderer();

        public static vtkTextRenderer GetInstance() => Instance;

        /// <summary>
        /// Text is not measured in this stand-in: the four bounding box values are set to 0 and
        /// false (no box) is returned.
        /// </summary>
        public bool GetBoundingBox(vtkTextProperty tprop, string str, IntPtr bbox, int dpi, int backend)
        {
            Marshal.Copy(new int[4], 0, bbox, 4);
            return false;
        }
    }

    public class vtkAxesActor : vtkProp3D
    {
        public static new vtkAxesActor New() => new vtkAxesActor();
    }

    /// <summary>
    /// The WinForms control that hosts a render window. Like ActiViz's, it makes its window, one
    /// renderer and the interactor when it loads; until then RenderWindow is null.
    /// </summary>
    public class RenderWindowControl : System.Windows.Forms.UserControl
    {
        public vtkRenderWindow RenderWindow { get; private set; }

        protected override void OnLoad(EventArgs e)
        {
            var window = new vtkRenderWindow();
            window.Size[0] = Width;
            window.Size[1] = Height;
            window.AddRenderer(new vtkRenderer());
            window.SetInteractor(new vtkRenderWindowInteractor());
            window.GetInteractor().SetInteractorStyle(new vtkInteractorStyleTrackballCamera());
            RenderWindow = window;
            base.OnLoad(e);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            if (RenderWindow != null)
            {
                RenderWindow.Size[0] = Width;
                RenderWindow.Size[1] = Height;
            }
            base.OnSizeChanged(e);
        }
    }
}
