/*
 * Holds image viewer settings and helpers that test mouse events against the button the user
 * chose. The settings cover Z-stack order, which mouse button drives trackball movement,
 * double-click preview and a minimum data count for auto contrast. The static helpers take the
 * button choice as a bool, where true means left. The instance overloads pass
 * IsMoveWithLeftButton, so callers can test an event without reading the setting. XML loading goes
 * through SetElement from the ElementsConvertible base, and three factories give defaults that
 * differ only in the three flags.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;
using System.Windows.Input;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// Imageviewerの設定情報。
    /// </summary>
    [Serializable]
    public class ImageViewerParameter : ElementsConvertible
    {
        /// <summary>Zスタック順序指定 （趣旨：原点設定ムービー制作時のためにZ軸座標の高い順にしたい）</summary>
        public bool IsOrderByDescendingZStack { get; set; } = true;
        /// <summary>マウストラックボール操作設定 （false：右ボタン、true：左ボタン）</summary>
        public bool IsMoveWithLeftButton { get; set; } = true;
        /// <summary>プレビューウィンドウ表示</summary>
        public bool IsPreviewWithDoubleClick { get; set; } = true;
        /// <summary> オートコントラスト処理における輝度値の降順並びを作る際に最低限のデータ数を確保する値</summary>
        public int MinAutoContrastRange { get; set; } = 64;

        /// <summary>渡したパラメーターに対応するボタンを返す。</summary>
        public static MouseButtonState GetTargetMouseButtonState(MouseEventArgs args, bool isLeft)
            => isLeft ? args.LeftButton : args.RightButton;
        /// <summary>渡したパラメーターに対応するボタンの状態が押されていれば返す。</summary>
        private static bool CheckStateOfTargetMouseButton(MouseButtonEventArgs args, MouseButtonState targetState, bool isLeft)
        {
            // Only the button that changed counts. With isLeft true, a press of the right button
            // returns false even though its state is Pressed.
            if (isLeft && args.ChangedButton == MouseButton.Left)
            {
                return args.ButtonState == targetState;
            }
            else if (!isLeft && args.ChangedButton == MouseButton.Right)
            {
                return args.ButtonState == targetState;
            }
            // Middle and extra buttons, or a mismatch between button and isLeft, always give
            // false.
            return false;
        }
        /// <summary>渡したパラメーターに対応するボタンが押されていればtrue。</summary>
        public static bool IsTargetMouseButtonPressed(MouseButtonEventArgs args, bool isLeft)
            => CheckStateOfTargetMouseButton(args, MouseButtonState.Pressed, isLeft);
        /// <summary>渡したパラメーターに対応するボタンが離されていればtrue。</summary>
        public static bool IsTargetMouseButtonReleased(MouseButtonEventArgs args, bool isLeft)
            => CheckStateOfTargetMouseButton(args, MouseButtonState.Released, isLeft);

        /// <summary>プロパティ IsMoveWithLeftButton に対応するボタンを返す。</summary>
        public MouseButtonState GetTargetMouseButtonState(MouseEventArgs args)
            => GetTargetMouseButtonState(args, IsMoveWithLeftButton);
        /// <summary>プロパティ IsMoveWithLeftButton に対応するボタンが押されていればtrue。</summary>
        public bool IsTargetMouseButtonPressed(MouseButtonEventArgs args)
            => IsTargetMouseButtonPressed(args, IsMoveWithLeftButton);
        /// <summary>プロパティ IsMoveWithLeftButton に対応するボタンが離されていればtrue。</summary>
        public bool IsTargetMouseButtonReleased(MouseButtonEventArgs args)
            => IsTargetMouseButtonReleased(args, IsMoveWithLeftButton);

        /// <summary>
        /// Imageviewerの設定情報のインスタンスを返却する
        /// </summary>
        public static ImageViewerParameter GetInstance(XElement element)
        {
            // The instance starts from the property initializers, where all three flags are true,
            // before SetElement applies the element; GenDefault, by contrast, sets them false.
            var result = new ImageViewerParameter();
            result.SetElement(element, ICMSchemaUtil.NS);
            return result;
        }

        /// <summary>初期値を生成する</summary>
        public static ImageViewerParameter GenDefault() =>
            new ImageViewerParameter()
            {
                IsOrderByDescendingZStack = false,
                IsMoveWithLeftButton = false,
                IsPreviewWithDoubleClick = false,
                MinAutoContrastRange = 64,
            };

        /// <summary>SS2000用の初期値を生成する</summary>
        public static ImageViewerParameter GenDefaultSS2000() =>
            new ImageViewerParameter()
            {
                IsOrderByDescendingZStack = true,
                IsMoveWithLeftButton = true,
                IsPreviewWithDoubleClick = false,
                MinAutoContrastRange = 64,
            };

        /// <summary>CQV用の初期値を生成する</summary>
        public static ImageViewerParameter GenDefaultCQV() =>
            new ImageViewerParameter()
            {
                IsOrderByDescendingZStack = true,
                IsMoveWithLeftButton = true,
                IsPreviewWithDoubleClick = true,
                MinAutoContrastRange = 64,
            };
    }
}
