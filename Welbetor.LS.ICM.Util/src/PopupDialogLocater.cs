/*
 * Places a WPF window near the mouse pointer. It turns the pointer position into screen
 * coordinates through the window and picks the Windows Forms screen containing that point. It then
 * sets Left and Top to the pointer plus the requested shifts, adjusted when the window would cross
 * that screen's edges.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using DrawingPoint = System.Drawing.Point;
using DrawingRectangle = System.Drawing.Rectangle;

namespace Welbetor.LS.ICM.Util
{
  public class PopupDialogLocater
  {
    public static void LocateFromMousePointer(Window dlg, double holizShift, double vertShift)
    {
      // Returns the horizontal offset to add to the pointer x. Example: screen 0 to 1920, dialog
      // 400 wide, pointer at 1800, shift 10. Because 1800 > 1520 the offset is -(400 - 120) =
      // -280, so Left becomes 1520 and the right edge meets the screen's.
      Func<double, DrawingRectangle, double> matchXToBound = (double x, DrawingRectangle bounds) =>
      {
        if (x + holizShift < bounds.Left) return -x; // 左端突き出し時は左端に合わせる
        if (x > bounds.Right - dlg.Width) return -(dlg.Width - (bounds.Right - x)); // 右端突き出し時は右端に合わせる
        return holizShift;
      };

      // Applies the same rules vertically, using Top, Bottom and the dialog height.
      Func<double, DrawingRectangle, double> matchYToBound = (double y, DrawingRectangle bounds) =>
      {
        if (y + vertShift < bounds.Top) return -y; // 上端突き出し時は上端に合わせる
        if (y > bounds.Bottom - dlg.Height) return -(dlg.Height - (bounds.Bottom - y)); // 下端突き出し時は下端に合わせる
        return vertShift;
      };

      // The screen lookup below uses Single, which throws InvalidOperationException when no screen
      // contains the pointer position.
      Point absP, clientP;

      // ダイアログに対するマウスポインタの相対座標を取得
      clientP = Mouse.GetPosition(dlg);

      // マウスポインタの絶対座標(スクリーン座標系)を取得
      absP = dlg.PointToScreen(clientP);

      // マルチディスプレイ環境に対応するため、マウスポインタが乗っている画面を取得
      Screen screen = Screen.AllScreens.Single(scr =>
        scr.Bounds.Contains(new DrawingPoint((int)absP.X, (int)absP.Y))
      );

      // マウスポインタに対しx, yだけずらした位置になるように座標を調整。
      dlg.Left = absP.X + matchXToBound(absP.X, screen.Bounds);
      dlg.Top = absP.Y + matchYToBound(absP.Y, screen.Bounds);
    }
  }
}
