/*
 * Lets users place, format and remove elapsed-time text overlays on a VTK render window shown in a
 * WPF host. AttachMenuOn stores the host, interactor and renderer and hooks right clicks, so it
 * must run before any menu work. A right click on an overlay widget opens a freshly built property
 * menu (format, font, color, delete), and any other right click opens the host's own context menu,
 * whose Timestamp and Clear items add or remove overlays. UpdateTimeStamp stores the current time
 * parts in the public properties and pushes them to every overlay, and new overlays start from
 * those stored values. Font choices go through a registry-built map between font names and font
 * files, in both directions.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Media;
using Kitware.VTK;
using Microsoft.Win32;
using FontStyle = System.Drawing.FontStyle;
using FontFamily = System.Drawing.FontFamily;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public partial class TimeStampFindingsHandler3D : ITimestampMenuProvider
    {
        /// <summary>
        /// Given to SetFontFamily together with SetFontFile, and compared with GetFontFamily to
        /// detect a property that draws from a font file.
        /// </summary>
        private const int VtkFontFile = 4;

        //Key : LogicalFontName, Value : FontFileName
        private readonly Dictionary<string, string> _fontFileToLogicalNameMap = new Dictionary<string, string>();
        /// <summary>
        /// Its ContextMenu supplies the add and clear items, and it is the placement target for
        /// every menu opened here.
        /// </summary>
        private WindowsFormsHost _host;
        private vtkRenderWindowInteractor _interactor;
        /// <summary>
        /// Keeps the host menu items from gaining a second Click handler on every right click;
        /// Deattach clears it so a later attach hooks them again.
        /// </summary>
        private bool _isAlreadySubscribedForMenuClick;

        //To store textObject and textWidget
        private readonly List<vtkTextWidget> _widgets = new List<vtkTextWidget>();
        /// <summary>
        /// Kept in step with _widgets: AddTimeStampTextObj appends to both, and delete or clear
        /// removes from both.
        /// </summary>
        private readonly List<TimeStampTextActor> _textActors = new List<TimeStampTextActor>();
        /// <summary>
        /// Subkey under HKEY_LOCAL_MACHINE whose value names fill the map keys and whose data fills
        /// the values.
        /// </summary>
        private readonly string pathToFont = @"Software\Microsoft\Windows NT\CurrentVersion\Fonts";
        /// <summary>
        /// Matched as a substring of the map keys, not of file names, when a new overlay picks its
        /// font.
        /// </summary>
        private readonly string _defaultFontFileName = "Segoe UI";
        vtkRenderer _renderer;

        /// <summary>
        /// The font map is filled once here, so fonts installed later are unknown to this instance.
        /// </summary>
        public TimeStampFindingsHandler3D()
        {
            Init();
        }

        private void Init()
        {
            //Find the font files in the system registry
            RegistryKey fonts = Registry.LocalMachine.OpenSubKey(pathToFont, false);
            // Registry value names are unique within a key, so Add cannot hit a duplicate.
            foreach (string valueName in fonts.GetValueNames()) //LogicalNames
            {
                _fontFileToLogicalNameMap.Add(valueName, fonts.GetValue(valueName).ToString()); //FontFiles
            }
        }

        /// <summary>
        /// The properties are set first because AddTimeStampTextObj reads them when creating later
        /// overlays; the snapshot handed to each actor holds the same values.
        /// </summary>
        public void UpdateTimeStamp(TimeSpan timeSpan)
        {
            AssignProperty(timeSpan);
            var ts = new TimeStampTimeSpan { Days = Days, Hours = Hours, Minutes = Minutes, Seconds = Seconds, MilliSeconds = MilliSeconds };
            foreach (TimeStampTextActor actor in _textActors)
            {
                actor.FillValues(ts);
            }
        }

        /// <summary>
        /// TimeSpan parts are components, not totals: 1 day 02:03:04.005 gives Days 1, Hours 2,
        /// Minutes 3, Seconds 4, MilliSeconds 5.
        /// </summary>
        private void AssignProperty(TimeSpan timeSpan)
        {
            Days = timeSpan.Days;
            Hours = timeSpan.Hours;
            Minutes = timeSpan.Minutes;
            Seconds = timeSpan.Seconds;
            MilliSeconds = timeSpan.Milliseconds;
        }

        private void OnMouseRightButtonClicked(vtkObject sender, vtkObjectEventArgs e)
        {
            // The hit test uses the interactor's last event position, so it runs inside the
            // right-button handler while that position is current.
            FindResult findResult = PropFinder.Find(_interactor.GetEventPosition(), _renderer, _widgets);

            if (findResult.IsWidgetHit) //if widget hit, then a TimeStampTextActor is driven by the widget
            {
                var actor = findResult.Widget.GetTextActor() as TimeStampTextActor;
                var currentTimeStampFormat = actor.TimeStampFormat;

                OpenPropertyMenuForWidget(currentTimeStampFormat, actor, findResult.Widget);
            }
            else //if no widget hit, assume TimeStampTextActor must have been hit
            {
                // This menu belongs to the host and is reused; its items are hooked once through
                // the flag, and a host without a menu makes the click do nothing.
                var ctx = _host.ContextMenu;
                if (ctx != null)
                {
                    SubscribeForMenuItemClicks(ctx);
                    ctx.PlacementTarget = _host;
                    ctx.IsOpen = true;
                }
            }
        }

        private void OpenPropertyMenuForWidget(string currentFormat, TimeStampTextActor ta, vtkTextWidget widget)
        {
            // A new menu is built on every open so its handlers capture this actor and widget and
            // its check marks reflect the current format.
            var ctx = CreateAPropertyContextMenu(currentFormat, ta, widget);
            ctx.PlacementTarget = _host;
            ctx.IsOpen = true;
        }

        /// <summary>
        /// Each format item writes its own header string as the actor's format, so the header text
        /// is the format value itself. Checking one item does not uncheck the others, but since the
        /// menu is rebuilt on every open the marks are recomputed from the actor each time.
        /// </summary>
        private ContextMenu CreateAPropertyContextMenu(string currentFormatHeader, TimeStampTextActor actor, vtkTextWidget widget)
        {
            var ctx = new ContextMenu();

            var format1 = new MenuItem { Header = TimeStampFormats.DayHoursMinutes, IsCheckable = true };
            // Equals compares the header object with the actor's format string, so only an
            // identical string is marked.
            format1.IsChecked = format1.Header.Equals(currentFormatHeader);
            format1.Click += (o, e) =>
            {
                actor.TimeStampFormat = format1.Header.ToString();
                RefreshActor(actor);
            };

            var format2 = new MenuItem { Header = TimeStampFormats.DayHoursMinutesSeconds, IsCheckable = true };
            format2.IsChecked = format2.Header.Equals(currentFormatHeader);
            format2.Click += (o, e) =>
            {
                actor.TimeStampFormat = format2.Header.ToString();
                RefreshActor(actor);
            };

            var format3 = new MenuItem { Header = TimeStampFormats.HoursMinutesSeconds, IsCheckable = true };
            format3.IsChecked = format3.Header.Equals(currentFormatHeader);
            format3.Click += (o, e) =>
            {
                actor.TimeStampFormat = format3.Header.ToString();
                RefreshActor(actor);
            };

            var format4 = new MenuItem { Header = TimeStampFormats.HoursMinutesSecondsMilliSeconds, IsCheckable = true };
            format4.IsChecked = format4.Header.Equals(currentFormatHeader);
            format4.Click += (o, e) =>
            {
                actor.TimeStampFormat = format4.Header.ToString();
                RefreshActor(actor);
            };

            var format5 = new MenuItem { Header = TimeStampFormats.MinutesSecondsMilliSeconds, IsCheckable = true };
            format5.IsChecked = format5.Header.Equals(currentFormatHeader);
            format5.Click += (o, e) =>
            {
                actor.TimeStampFormat = format5.Header.ToString();
                RefreshActor(actor);
            };

            var formatMenu = new MenuItem { Header = ContextMenuStrings.Format };
            formatMenu.Items.Add(format1);
            formatMenu.Items.Add(format2);
            formatMenu.Items.Add(format3);
            formatMenu.Items.Add(format4);
            formatMenu.Items.Add(format5);

            var font = new MenuItem { Header = ContextMenuStrings.Font };
            // Font and Color pass their header so HandlePropertyMenuClick can choose the dialog,
            // then redraw once it closes.
            font.Click += (o, e) =>
            {
                HandlePropertyMenuClick(actor, font.Header.ToString(), widget);
                RefreshActor(actor);
            };

            var color = new MenuItem { Header = ContextMenuStrings.Color };
            color.Click += (o, e) =>
            {
                HandlePropertyMenuClick(actor, color.Header.ToString(), widget);
                RefreshActor(actor);
            };

            var delete = new MenuItem { Header = ContextMenuStrings.Delete };
            delete.Click += (o, e) =>
            {
                // The pair leaves both lists before being torn down, and the widget is switched
                // off before its actor leaves the renderer and before disposal, so it no longer
                // handles interactor events; a single render then removes the overlay from view.
                _widgets.Remove(widget);
                _textActors.Remove(actor);
                widget.Off();
                _renderer.RemoveActor(actor);
                widget.Dispose();
                RefreshRenderer();
            };

            ctx.Items.Add(formatMenu);
            ctx.Items.Add(font);
            ctx.Items.Add(color);
            ctx.Items.Add(delete);

            return ctx;
        }

        /// <summary>
        /// Modified marks the actor as changed so VTK rebuilds its text on the next render, which
        /// is forced right away.
        /// </summary>
        private void RefreshActor(TimeStampTextActor actor)
        {
            actor.Modified();
            RefreshRenderer();
        }

        private void RefreshRenderer()
        {
            _renderer.GetRenderWindow().Render();
        }

        /// <summary>
        /// Dispatches on the header text; a header matching neither string does nothing.
        /// </summary>
        private void HandlePropertyMenuClick(TimeStampTextActor actor, string parameter, vtkTextWidget widget)
        {
            if (parameter.ToString() == ContextMenuStrings.Font)
            {
                OnFontMenuItemClicked(actor, widget);
            }
            else if (parameter.ToString() == ContextMenuStrings.Color)
            {
                OnColorMenuItemClicked(actor);
            }
        }

        /// <summary>
        /// The dialog opens on the current font, size and style. On OK the style is stored on the
        /// actor, the font file and whole-point size (10.5 becomes 10) are applied, and the widget
        /// is rebound to the interactor and actor, resized and turned back on before the property
        /// is marked modified.
        /// </summary>
        private void OnFontMenuItemClicked(TimeStampTextActor actor, vtkTextWidget widget)
        {
            if (widget == null)
                return;
            using (var fontDialog = new System.Windows.Forms.FontDialog())
            {
                var textPreoprty = (vtkTextProperty)actor.GetTextProperty();
                SetFontDialogProperties(fontDialog, textPreoprty, actor);
                if (fontDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    var selectedFont = fontDialog.Font;
                    actor.FontStyle = selectedFont.Style;
                    var isSuccessedFindingFontFile = SetFontFile(textPreoprty, selectedFont);
                    textPreoprty.SetFontSize((int)selectedFont.Size);
                    widget.SetInteractor(_interactor);
                    widget.SetTextActor(actor);
                    AdjustWidgetSize(actor, widget);
                    widget.On();
                    // The three checks run in sequence, so a style string that matches both Bold
                    // and Italic ends with italic on and bold off.
                    if (!isSuccessedFindingFontFile) //固定幅Fontだと、以下のFlagがfalseにならず、widgetがずれることがある
                    {
                        //適切なFontFileが見つからない場合、取りえずArialにして、以下のFlagを適用すると良い.
                        if (selectedFont.Style.ToString().Contains(FontStyleStrings.Regular))
                        {
                            textPreoprty.SetBold(0);
                            textPreoprty.ItalicOff();
                        }
                        if (selectedFont.Style.ToString().Contains(FontStyleStrings.Bold))
                        {
                            textPreoprty.SetBold(1);
                            textPreoprty.ItalicOff();
                        }
                        if (selectedFont.Style.ToString().Contains(FontStyleStrings.Italic))
                        {
                            textPreoprty.ItalicOn();
                            textPreoprty.SetBold(0);
                        }
                    }
                    textPreoprty.Modified();
                }
            }
        }

        /// <summary>
        /// The four-int array is pinned so the native bounding-box call can write through its
        /// address, and the handle is released once the call returns.
        /// </summary>
        private int[] GetTextBBox(TimeStampTextActor actor)
        {
            var textRenderer = vtkTextRenderer.GetInstance();
            var bbox = new int[4];
            GCHandle handle = GCHandle.Alloc(bbox, GCHandleType.Pinned);
            IntPtr bboxPointer = handle.AddrOfPinnedObject();
            textRenderer.GetBoundingBox(actor.GetTextProperty(), actor.GetInput(), bboxPointer, _renderer.GetRenderWindow().GetDPI(), 0);
            handle.Free();
            return bbox;
        }

        /// <summary>
        /// Sets the font dialog properties corresponding to the values of <paramref name="textPreoprty"/>.
        /// </summary>
        private void SetFontDialogProperties(System.Windows.Forms.FontDialog fontDialog, vtkTextProperty textPreoprty, TimeStampTextActor actor)
        {
            // A file-based property is mapped back from its file path to a logical font name;
            // otherwise VTK's family name is used. Either string is then matched to an installed
            // family, and its Bold or Italic words decide the style.
            var fontFromTextObject = textPreoprty.GetFontFamily() == VtkFontFile ? GetFromMap(textPreoprty.GetFontFile()) : textPreoprty.GetFontFamilyAsString();
            var fontFamilyName = GetFontFamily(fontFromTextObject);
            var fontSize = textPreoprty.GetFontSize();
            var fontStyle = GetStyle(fontFromTextObject, actor.FontStyle);
            fontDialog.Font = new System.Drawing.Font(fontFamilyName, fontSize, fontStyle);

            var currentColor = ((vtkTextProperty)actor.GetTextProperty()).GetColor();

            var drawingColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb((byte)currentColor[0], (byte)currentColor[1], (byte)currentColor[2]));
            fontDialog.Color = System.Drawing.Color.FromArgb(drawingColor.Color.R, drawingColor.Color.G, drawingColor.Color.B);
            // With these options the dialog offers no vertical fonts and no effects section, and
            // proportional fonts stay listed.
            fontDialog.AllowVerticalFonts = false;
            fontDialog.ShowEffects = false;
            fontDialog.FixedPitchOnly = false;
            fontDialog.AllowVectorFonts = true;
        }

        /// <summary>
        /// 表示しようとする文字列に対応する<see cref="System.Drawing.FontStyle"/>を返す。
        /// </summary>
        private FontStyle GetStyle(string fontString, FontStyle fontStyle)
        {
            FontStyle returnStyle = fontStyle;
            if (fontString.Contains(FontStyleStrings.Bold) && fontString.Contains(FontStyleStrings.Italic))
            {
                returnStyle = FontStyle.Bold | FontStyle.Italic;
            }
            else if (fontString.Contains(FontStyleStrings.Italic))
            {
                returnStyle = FontStyle.Italic;
            }
            else if (fontString.Contains(FontStyleStrings.Bold))
            {
                returnStyle = FontStyle.Bold;
            }

            return returnStyle;
        }

        /// <summary>
        /// An exact family name wins; otherwise the first installed family whose name appears
        /// inside the string is used, so a name like "Segoe UI Bold" can resolve to "Segoe UI". An
        /// empty string matches nothing and falls through to Arial.
        /// </summary>
        private string GetFontFamily(string fontFromTextObject)
        {
            InstalledFontCollection installdFonts = new InstalledFontCollection();
            FontFamily[] fonts = installdFonts.Families;
            string match = string.Empty;
            foreach (var item in fonts)
            {
                if (fontFromTextObject.Equals(item.Name))
                {
                    match = item.Name;
                    break;
                }
            }
            //完全一致するものが見つからなくても含んでいるものがあれば使用する
            if (match == string.Empty)
            {
                match = fonts.FirstOrDefault(x => fontFromTextObject.Contains(x.Name))?.Name;
            }
            //適切なフォント名を見つられないなら、Arialにする
            if (string.IsNullOrEmpty(match))
            {
                //vtkTextPropertyもFontFamilyをnullにしておき、Arial以外のfontに対しても、適切なfontFileがあれば、
                //それを使用するという流れになっているので、ここでいったんArialにして合わせておく。
                match = FontStyleStrings.Arial;
            }
            return match;
        }

        /// <summary>
        /// <see cref="_fontFileToLogicalNameMap"/>のValueからValueが含まれるKeyを検索し、対応するKeyを返す。
        /// </summary>
        /// <param name="absoluteFontFileName"><see cref="vtkTextProperty.GetFontFile"/>で取得したfontfileのパス</param>
        private string GetFromMap(string absoluteFontFileName)
        {
            string ret = string.Empty;
            foreach (var kv in _fontFileToLogicalNameMap)
            {
                if (absoluteFontFileName.Contains(kv.Value))
                {
                    ret = kv.Key;
                    break;
                }
            }
            if (string.IsNullOrEmpty(ret))
            {
                //vtkTextPropertyもFontFamilyをnullにしておき、Arial以外のfontに対しても、適切なfontFileがあれば、
                //それを使用するという流れになっているので、ここでいったんArialにして合わせておく。
                return FontStyleStrings.Arial;
            }
            return ret.Split('(').First().Trim();
        }

        /// <summary>
        /// Sets the corresponding FontFile to the <paramref name="textPreoprty"/> based on the <paramref name="selectedFont"/>.
        /// </summary>
        /// <returns>returns true if it finds the corresponding FontFile, otherwise false.</returns>
        private bool SetFontFile(vtkTextProperty textPreoprty, System.Drawing.Font selectedFont)
        {
            var isSuccessed = false;
            var logicalFontFileNames = _fontFileToLogicalNameMap.Keys
                .Select(key => key)
                .Where(key => key.Contains(selectedFont.Name)).ToList();
            if (logicalFontFileNames.Count > 1 && logicalFontFileNames.Any(key => key.StartsWith(selectedFont.Name)))
            {
                logicalFontFileNames = _fontFileToLogicalNameMap.Keys
                .Select(key => key)
                .Where(key => key.StartsWith(selectedFont.Name)).ToList();
            }
            if (logicalFontFileNames.Any())
            {
                var logicalFontFileName = FindFontFileName(logicalFontFileNames, selectedFont);
                var fullPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), logicalFontFileName);
                textPreoprty.SetFontFamily(VtkFontFile);
                textPreoprty.SetFontFile(fullPath);
                isSuccessed = true;
            }
            else
            {
                textPreoprty.SetFontFamilyToArial();
            }
            return isSuccessed;
        }

        /// <summary>
        /// Matches the candidates the way SetFontFile does, but without style selection: the first
        /// matching key in dictionary order supplies the file, and with no match VTK uses Arial.
        /// </summary>
        private void SetDefaultFontFile(TimeStampTextActor actor)
        {
            var textPreoprty = actor.GetTextProperty();
            var logicalFontFileNames = _fontFileToLogicalNameMap.Keys
                .Select(key => key)
                .Where(key => key.Contains(_defaultFontFileName)).ToList();
            if (logicalFontFileNames.Any())
            {
                var logicalFontFileName = GetFirstFileName(logicalFontFileNames);
                var fullPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), logicalFontFileName);
                textPreoprty.SetFontFamily(VtkFontFile);
                textPreoprty.SetFontFile(fullPath);
            }
            else
            {
                textPreoprty.SetFontFamilyToArial();
            }
        }

        /// <summary>
        /// Callers check that the list is non-empty first, so First does not throw here.
        /// </summary>
        private string GetFirstFileName(List<string> logicalFontFileNames)
        {
            var key = logicalFontFileNames.First();
            return _fontFileToLogicalNameMap[key];
        }

        /// <summary>
        /// Returns the corresponding font file name based on the FontFamilyName and FontStyle from DialogBox.
        /// </summary>
        /// <param name="selectedFont"> the selected font family and style from DialogBox</param>
        /// <param name="logicalFontFileNames">logicalfile names may contain font file names with different FontStyle(e.g Bold, Italic, Bold/Italic etc.),all with the same FontFamilyName.</param>
        /// <returns>matching font file name</returns>
        private string FindFontFileName(List<string> logicalFontFileNames, System.Drawing.Font selectedFont)
        {
            var key = logicalFontFileNames.FirstOrDefault();
            if (logicalFontFileNames.Count == 1)
            {
                return _fontFileToLogicalNameMap[key];
            }
            key = GetKeyForStyle(logicalFontFileNames, selectedFont, key);
            return _fontFileToLogicalNameMap[key];
        }

        /// <summary>
        /// If the style search finds nothing (for example Bold requested but no key marks Bold
        /// without Italic), the first candidate is used, so the later lookup always gets a key from
        /// the list.
        /// </summary>
        private string GetKeyForStyle(List<string> logicalFontFileNames, System.Drawing.Font selectedFont, string key)
        {
            if (selectedFont.Bold && selectedFont.Italic) //FontFileName that contains Bold and Italic style
            {
                key = GetKeyForBoldAndItalicFont(logicalFontFileNames);
            }
            else
            {
                key = GetKeyForEitherBoldOrItalicStyle(logicalFontFileNames, selectedFont, key);
            }
            if (string.IsNullOrEmpty(key)) //if not defined for the particular FontFamily, then use the first FontFileName
            {
                key = logicalFontFileNames.FirstOrDefault();
            }

            return key;
        }

        //FontFileName that contains both Bold and Italic style
        private static string GetKeyForBoldAndItalicFont(List<string> logicalFontFileNames)
        {
            return logicalFontFileNames.FirstOrDefault(f => f.Contains(FontStyleStrings.Bold) && f.Contains(FontStyleStrings.Italic));
        }

        /// <summary>
        /// Only reached when the font is not both bold and italic, so exactly one of the three
        /// branches applies. Regular takes the first candidate whatever its markers; Bold and
        /// Italic each exclude keys carrying the other marker.
        /// </summary>
        private static string GetKeyForEitherBoldOrItalicStyle(List<string> logicalFontFileNames, System.Drawing.Font selectedFont, string key)
        {
            if (!selectedFont.Bold && !selectedFont.Italic) // Regular Style
            {
                key = logicalFontFileNames.FirstOrDefault();
            }

            if (selectedFont.Bold && !selectedFont.Italic) // Bold Style
            {
                key = logicalFontFileNames.FirstOrDefault(f => f.Contains(FontStyleStrings.Bold) && !f.Contains(FontStyleStrings.Italic));
            }

            if (!selectedFont.Bold && selectedFont.Italic) // Italic Style
            {
                key = logicalFontFileNames.FirstOrDefault(f => !f.Contains(FontStyleStrings.Bold) && f.Contains(FontStyleStrings.Italic));
            }

            return key;
        }

        /// <summary>
        /// VTK stores color channels as 0..1 doubles: the dialog is seeded with them scaled to
        /// bytes, and its choice is divided back by 255, so 127 returns as about 0.498.
        /// </summary>
        private void OnColorMenuItemClicked(TimeStampTextActor actor)
        {
            var dialog = new System.Windows.Forms.ColorDialog();
            var text = (vtkTextProperty)actor.GetTextProperty();
            var currentColorAsIntArray = DoubleArrayToByteArrayConversion(text.GetColor());
            dialog.Color = System.Drawing.Color.FromArgb(currentColorAsIntArray[0], currentColorAsIntArray[1], currentColorAsIntArray[2]);

            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                var newColor = dialog.Color;
                text.SetColor(newColor.R / (double)byte.MaxValue, newColor.G / (double)byte.MaxValue, newColor.B / (double)byte.MaxValue);
                text.Modified();
            }
        }

        /// <summary>
        /// Multiplies by 255 and truncates, so 0.5 becomes 127 and 1.0 becomes 255.
        /// </summary>
        private byte[] DoubleArrayToByteArrayConversion(double[] color)
        {
            var ret = new byte[3];
            for (uint i = 0; i < 3; i++)
            {
                ret[i] = (byte)(byte.MaxValue * color[i]);
            }
            return ret;
        }

        /// <summary>
        /// Every item in the host menu must be a MenuItem, since the cast throws for any other item
        /// type.
        /// </summary>
        private void SubscribeForMenuItemClicks(ContextMenu contextMenu)
        {
            if (_isAlreadySubscribedForMenuClick)
                return;
            foreach (var item in contextMenu.Items)
            {
                ((MenuItem)item).Click += OnMenuItemClicked;
            }
            _isAlreadySubscribedForMenuClick = true;
        }

        /// <summary>
        /// Headers are compared with the menu strings, so only items labelled Timestamp or Clear
        /// act; the render after them runs for any MenuItem click.
        /// </summary>
        private void OnMenuItemClicked(object sender, RoutedEventArgs e)
        {
            if (!(sender is MenuItem menuItem))
                return;
            if (menuItem.Header.Equals(ContextMenuStrings.Timestamp))
            {
                AddTimeStampTextObj();
            }
            if (menuItem.Header.Equals(ContextMenuStrings.Clear))
            {
                ClearTimeStamps();
            }
            _interactor.GetRenderWindow().Render();
        }

        /// <summary>
        /// Actors leave the renderer before their widgets are disposed; no render is triggered
        /// here, and OnMenuItemClicked renders after calling it.
        /// </summary>
        private void ClearTimeStamps()
        {
            if (_textActors != null)
            {
                _textActors.ForEach(ac => _renderer.RemoveActor(ac));

                _textActors.Clear();
            }

            if (_widgets != null)
            {
                _widgets.ForEach(w => w.Dispose());

                _widgets.Clear();
            }
        }

        /// <summary>
        /// The overlay starts from the stored time parts in yellow (1,1,0) with the default font.
        /// The widget is bound to the interactor stored by AttachMenuOn, so this needs an attached
        /// handler, and appending to both lists keeps the pair removable together.
        /// </summary>
        private void AddTimeStampTextObj()
        {
            var actor = new TimeStampTextActor(Days, Hours, Minutes, Seconds, MilliSeconds);
            actor.GetTextProperty().SetColor(1, 1, 0);
            SetDefaultFontFile(actor);
            actor.Modified();

            // widget
            var widget = vtkTextWidget.New();
            widget.SetTextActor(actor);
            widget.SetInteractor(_interactor);
            SetTextWidgetPosition(widget);
            widget.SelectableOff();
            widget.On();

            _widgets.Add(widget);
            _textActors.Add(actor);
        }

        /// <summary>
        /// A border representation's Position is its lower-left corner and Position2 its width and
        /// height, both in normalized viewport units by default, so the box sits at the left edge
        /// from 90% of the height up to the top and spans 10% of the width.
        /// </summary>
        private void SetTextWidgetPosition(vtkTextWidget widget)
        {
            var brep = widget.GetBorderRepresentation();
            brep.SetPosition(0, 0.9);
            brep.SetPosition2(0.1, 0.1); //magic numbers
        }

        /// <summary>
        /// Only the first renderer is used, and each call adds another right-click subscription, so
        /// calls should be paired with Deattach.
        /// </summary>
        public void AttachMenuOn(RenderWindowControl rc, WindowsFormsHost host)
        {
            var renderer = rc.RenderWindow.GetRenderers().GetFirstRenderer();
            renderer.GetRenderWindow().GetInteractor().GetInteractorStyle().RightButtonPressEvt += OnMouseRightButtonClicked;

            _host = host;
            _interactor = rc.RenderWindow.GetInteractor();
            _renderer = renderer;
        }

        /// <summary>
        /// Removal only works if the render window still has the same interactor style as at attach
        /// time; removing a handler that is absent does nothing. _interactor and _renderer are
        /// kept, so existing overlays remain.
        /// </summary>
        public void Deattach(RenderWindowControl rc)
        {
            var renderer = rc.RenderWindow.GetRenderers().GetFirstRenderer();
            renderer.GetRenderWindow().GetInteractor().GetInteractorStyle().RightButtonPressEvt -= OnMouseRightButtonClicked;

            if (_isAlreadySubscribedForMenuClick && _host?.ContextMenu != null)
            {
                foreach (var item in _host.ContextMenu.Items)
                {
                    ((MenuItem)item).Click -= OnMenuItemClicked;
                }
            }
            _isAlreadySubscribedForMenuClick = false;
            _host = null;
        }

        /// <summary>
        /// Skips clearing when no renderer has been attached.
        /// </summary>
        public void ClearAllTimeStamps()
        {
            if (_renderer?.GetRenderWindow() != null)
                ClearTimeStamps();
        }

        /// <summary>
        /// Latest time parts from UpdateTimeStamp, also used as the starting values of new
        /// overlays.
        /// </summary>
        public int Days { get; set; }
        public int Hours { get; set; }
        public int Minutes { get; set; }
        public int Seconds { get; set; }
        public int MilliSeconds { get; set; }
    }

    /// <summary>
    /// Each string is both a format menu header and the value stored in the actor's
    /// TimeStampFormat, matched by exact equality.
    /// </summary>
    internal static class TimeStampFormats
    {
        public static readonly string DayHoursMinutes = "d:h:m";
        public static readonly string DayHoursMinutesSeconds = "d:h:m:s";
        public static readonly string HoursMinutesSecondsMilliSeconds = "h:m:s:ms";
        public static readonly string HoursMinutesSeconds = "h:m:s";
        public static readonly string MinutesSecondsMilliSeconds = "m:s:ms";
    }
}
