/*
 * Draws small orientation markers in a VTK render window. AxisTool puts a 3D axes actor, turned
 * 180 degrees about X, into a non-interactive orientation-marker widget. AxisToolForConnectedView
 * instead draws two colored 2D lines with letter labels for a chosen projection plane straight
 * onto the window's first renderer, and adds a border widget with its border hidden. Its
 * AddAxisWidget builds every object anew and attaches it, RemoveAxisWidget takes the objects off
 * again, and IsVisible stops them from being added twice.
 */
using Kitware.VTK;
using System.Windows;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    #region AxisTool
    /* -------------------------------- 3D VIEW-------------------------------------- */
    /// <summary>
    /// class for draw mini axis in the bottom left corner
    /// </summary>

    public class AxisTool
    {
        /// <summary>
        /// Created once and reused across calls; RemoveAxisWidget sets both to null, so the next
        /// AddAxisWidget makes new ones.
        /// </summary>
        private vtkOrientationMarkerWidget _widget;
        private vtkAxesActor _axis;

        public void AddAxisWidget(RenderWindowControl rc)
        {
            if (rc.RenderWindow == null)
            {
                return;
            }

            if (_widget == null)
            {
                _widget = vtkOrientationMarkerWidget.New();
            }

            if (_axis == null)
            {
                _axis = vtkAxesActor.New();
            }

            // A rotation of 180 degrees about X maps (x, y, z) to (x, -y, -z), so the marker's Y
            // and Z arrows point the opposite way from the actor's default.
            vtkTransform t = vtkTransform.New();
            t.Identity();
            t.RotateX(180);

            _axis.SetUserTransform(t);
            _widget.SetOutlineColor(1, 1, 1);
            _widget.SetOrientationMarker(_axis);
            _widget.SetInteractor(rc.RenderWindow.GetInteractor());
            // The viewport is in normalized window coordinates: (0, 0) to (0.2, 0.2) is the
            // bottom-left 20% of the width and height.
            _widget.SetViewport(0, 0, 0.2, 0.2);
            _widget.SetEnabled(1);
            // Turning interaction off after enabling keeps the marker fixed, so the user cannot
            // drag or resize it.
            _widget.InteractiveOff();
        }

        public void RemoveAxisWidget(RenderWindowControl rc)
        {
            if (_widget != null && _axis != null)
            {
                _widget.SetEnabled(0);
                _widget.Off();
                _widget.RemoveAllHandlersForAllEvents();
                _widget = null;
                _axis = null;
            }
        }
    }

    #endregion
    #region AxisToolForConnectedView
    /* -------------------------------- Connected VIEW-------------------------------------- */
    /// <summary>
    /// class for draw mini axis in the bottom left corner in Connected view
    /// </summary>

    public class AxisToolForConnectedView
    {
        vtkLineSource _lineSourceX;
        vtkActor2D _actor2DX;
        vtkRenderer _renderer;
        vtkTextActor _distanceLabelX;
        vtkBorderRepresentation _borderRep;
        vtkBorderWidget _widget;
        /// <summary>
        /// While this is true, further AddAxisWidget calls return at once, so actors are not added
        /// a second time.
        /// </summary>
        public bool IsVisible { get; set; }
        
        vtkLineSource _lineSourceY;
        vtkActor2D _actor2DY;
        vtkTextActor _distanceLabelY;
        public void AddAxisWidget(RenderWindowControl rc, string projectionPlane)
        {
            if (rc.RenderWindow == null || IsVisible)
            {
                return;
            }

            // Setup axis, labels and border widget
            if (projectionPlane == "XZ")
            {
                // The order matters: ConfigureDistanceLabel sets _renderer, which AttachInternal
                // uses, and the lines and widget must exist before they are attached.
                ConfigureLine("XZ");
                ConfigureDistanceLabel(rc, "XZ");
                ConfigureBorderWidget();
                AttachInternal(_renderer);
                this.IsVisible = true;
                
            }
            else if(projectionPlane == "XY")
            {
                ConfigureLine("XY");
                ConfigureDistanceLabel(rc,"XY");
                ConfigureBorderWidget();
                AttachInternal(_renderer);
                this.IsVisible = true;
            }
            else
            {
                // Any plane string other than "XZ" or "XY", including null, gets the YZ layout.
                ConfigureLine("YZ");
                ConfigureDistanceLabel(rc, "YZ");
                ConfigureBorderWidget();
                AttachInternal(_renderer);
                this.IsVisible = true;
            }

        }
        public void RemoveAxisWidget(RenderWindowControl rc)
        {
            // Only the four actors are removed and the widget is switched off; the next
            // AddAxisWidget replaces every VTK object with a new one.
            if (_renderer != null && this.IsVisible)
            {
                _renderer.RemoveActor(_actor2DX);
                _renderer.RemoveActor(_distanceLabelX);
                _renderer.RemoveActor(_actor2DY);
                _renderer.RemoveActor(_distanceLabelY);
                _widget.Off();
                
            }
            this.IsVisible = false;
        }
        /// <summary>
        /// Each call builds two new line sources, each feeding its own 2D mapper and actor. The
        /// points are viewport pixels with the origin at the bottom left and z at 0.
        /// </summary>
        private void ConfigureLine(string projectionPlane)
        {
            _lineSourceX = vtkLineSource.New();            
           
            _lineSourceY = vtkLineSource.New();

            vtkPolyDataMapper2D mapper1 = vtkPolyDataMapper2D.New();
            mapper1.SetInputConnection(_lineSourceX.GetOutputPort());

            vtkPolyDataMapper2D mapper2 = vtkPolyDataMapper2D.New();
            mapper2.SetInputConnection(_lineSourceY.GetOutputPort());

            //to know where the actor is needed to be positioned-default is XZ
            _actor2DX = vtkActor2D.New();
            _actor2DX.SetMapper(mapper1);
        
            _actor2DY = vtkActor2D.New();
            _actor2DY.SetMapper(mapper2);

            #region coordinates YZ
            if (projectionPlane == "YZ")
            {
                // YZ: a 20-pixel horizontal line at height 40 from x 10 to 30 in blue, and a green
                // vertical line dropping from 40 to 20 at its right end, so the two meet at (30,
                // 40).
                this._lineSourceX.SetPoint1(10, 40, 0);
                this._lineSourceX.SetPoint2(30, 40, 0);


                this._lineSourceY.SetPoint1(30, 40, 0);
                this._lineSourceY.SetPoint2(30, 20, 0);


                this._actor2DX.GetProperty().SetColor(0, 0, 1);
                this._actor2DX.GetProperty().SetLineWidth(2f);
                this._actor2DX.Modified();


                this._actor2DY.GetProperty().SetColor(0, 1, 0);
                this._actor2DY.GetProperty().SetLineWidth(2f);
                this._actor2DY.Modified();
            }
            #endregion  coordinates YZ

            #region coordinates for XY
            else if (projectionPlane == "XY")
            {
                // XY: the same horizontal line in red, with the green vertical line dropping from
                // its left end, so the two meet at (10, 40).
                this._lineSourceX.SetPoint1(10, 40, 0);
                this._lineSourceX.SetPoint2(30, 40, 0);

                this._lineSourceY.SetPoint1(10, 40, 0);
                this._lineSourceY.SetPoint2(10, 20, 0);

                this._actor2DX.GetProperty().SetColor(1, 0, 0);
                this._actor2DX.GetProperty().SetLineWidth(2f);
                this._actor2DX.Modified();


                this._actor2DY.GetProperty().SetColor(0, 1, 0);
                this._actor2DY.GetProperty().SetLineWidth(2f);
                this._actor2DY.Modified();
            }
            #endregion coordinates for XY
            #region XZ Coordinates
            else
            {
                // XZ: the lines meet at (10, 10), with the red line running right to x 30 and the
                // blue line rising to height 30.
                this._lineSourceX.SetPoint1(10, 10, 0);
                this._lineSourceX.SetPoint2(30, 10, 0);


                this._lineSourceY.SetPoint1(10, 30, 0);
                this._lineSourceY.SetPoint2(10, 10, 0);

                this._actor2DX.GetProperty().SetColor(1, 0, 0);
                this._actor2DX.GetProperty().SetLineWidth(2f);
                this._actor2DX.Modified();


                this._actor2DY.GetProperty().SetColor(0, 0, 1);
                this._actor2DY.GetProperty().SetLineWidth(2f);
                this._actor2DY.Modified();
            }
            #endregion XZ Coordinates
        }
        private void ConfigureBorderWidget()
        {

            this._widget = vtkBorderWidget.New();
            this._borderRep = vtkBorderRepresentation.New();
            // Position2 is the representation's size in normalized viewport units, here 20% wide
            // and 10% high.
            this._borderRep.SetPosition2(0.2, 0.1);
            this._borderRep.SetShowBorderToOff();
            this._widget.SetRepresentation(this._borderRep);
            

        }
        private void ConfigureDistanceLabel(RenderWindowControl rc, string projectionPlane)
        {
            // This also sets _renderer for AttachInternal and RemoveAxisWidget; the window's first
            // renderer is the one used.
            this._renderer = rc.RenderWindow.GetRenderers().GetFirstRenderer();

            #region X-Y Labels
            if (projectionPlane=="XY")
            {
                // XY labels: "Y" at (10, 8), below the lower end of the vertical line, and "X" at
                // (33, 35), just right of the end of the horizontal line.
                this._distanceLabelY = vtkTextActor.New();
                this._distanceLabelY.SetInput("Y");
                this._distanceLabelY.SetDisplayPosition(10, 8);
                // A nonzero value such as 5 turns bold on, and the constrained size fits the text
                // into 8 by 8 pixels in this renderer.
                this._distanceLabelY.GetTextProperty().SetBold(5);
                this._distanceLabelY.SetConstrainedFontSize(this._renderer, 8, 8);


                _distanceLabelX = vtkTextActor.New();
                _distanceLabelX.SetInput("X");
                _distanceLabelX.SetDisplayPosition(33, 35);
                _distanceLabelX.GetTextProperty().SetBold(5);
                _distanceLabelX.SetConstrainedFontSize(this._renderer, 8, 8);
            }
            #endregion X-Y Labels
            #region YZ Labels
            else if (projectionPlane == "YZ")
            {
                // YZ labels: "Y" at (30, 8), below the vertical line on the right, and "Z" at (5,
                // 34), left of where the horizontal line starts.
                this._distanceLabelY = vtkTextActor.New();
                this._distanceLabelY.SetInput("Y");
                this._distanceLabelY.SetDisplayPosition(30, 8);
                this._distanceLabelY.GetTextProperty().SetBold(5);
                this._distanceLabelY.SetConstrainedFontSize(this._renderer, 8, 8);


                _distanceLabelX = vtkTextActor.New();
                _distanceLabelX.SetInput("Z");
                _distanceLabelX.SetDisplayPosition(5, 34);
                _distanceLabelX.GetTextProperty().SetBold(5);
                _distanceLabelX.SetConstrainedFontSize(this._renderer, 8, 8);
            }
            #endregion YZ Labels
            #region XZ Labels
            else
            {
                // In the XZ layout _distanceLabelY carries "X", placed at (32, 7) past the right
                // end of the red line, and _distanceLabelX carries "Z" at (7, 34), above the blue
                // line.
                this._distanceLabelY = vtkTextActor.New();
                this._distanceLabelY.SetInput("X");
                this._distanceLabelY.SetDisplayPosition(32, 7);
                this._distanceLabelY.GetTextProperty().SetBold(5);
                this._distanceLabelY.SetConstrainedFontSize(this._renderer, 8, 8);


                _distanceLabelX = vtkTextActor.New();
                _distanceLabelX.SetInput("Z");
                _distanceLabelX.SetDisplayPosition(7, 34);
                _distanceLabelX.GetTextProperty().SetBold(5);
                _distanceLabelX.SetConstrainedFontSize(this._renderer, 8, 8);
            }
            #endregion XZ Labels
        }        
        /// <summary>
        /// Renders once after attaching so the axes appear without waiting for the next redraw.
        /// </summary>
        private void AttachInternal(vtkRenderer renderer)
        {
            renderer.AddActor(_actor2DX);
            renderer.AddActor(_actor2DY);
            renderer.AddActor(_distanceLabelX);
            renderer.AddActor(_distanceLabelY);
            this._widget.SetInteractor(renderer.GetRenderWindow().GetInteractor());
            this._widget.On();
            renderer.GetRenderWindow().Render();
        }
    }
    #endregion

}
