/*
 * Loads a camera's parameter file, falling back to defaults, and hands the result to the
 * CameraParameter. Initialize keeps the parsed structure and the CameraParameter it came from. It
 * rereads the file only when nothing is cached or a different CameraParameter arrives. It rewrites
 * the file with defaults when the file cannot be read or its version differs. Load swallows errors
 * and returns null, while Save lets them propagate.
 */
using System;
using System.Diagnostics;
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.Camera
{
    public class ParameterParser<T> where T : Parameter, new()
    {
        /// <summary>
        /// カメラパラメータ
        /// </summary>
        protected CameraParameter _cameraparameter = null;

        /// <summary>
        /// パラメーター実体
        /// </summary>
        protected T _structure = null;

        /// <summary>
        /// ハードウェアパラメーター初期化
        /// パラメータファイルチェック
        /// </summary>
        /// <param name="cameraparameter"></param>
        /// <returns></returns>
        public T Initialize(CameraParameter cameraparameter)
        {
            if (_structure == null || _cameraparameter != cameraparameter)
            {
                _structure = Load(cameraparameter.Camera.CamIniFile);
                // A version mismatch discards the whole file. For example, a file whose Version
                // differs from FixedFileVersion is replaced by a default structure, which is saved
                // over the old file.
                if (_structure == null || _structure.FileInformation.Version != _structure.FixedFileVersion)
                {
                    _structure = new T();
                    SyncDefaultParameter(_structure, cameraparameter);
                    Save(cameraparameter.Camera.CamIniFile, _structure);
                }

                _cameraparameter = cameraparameter;
            }

            // Runs on every call, cached or not, so any Spec or Property set on the
            // CameraParameter in between is replaced by the stored structure's values.
            cameraparameter.Camera.Spec = _structure.CameraBaseSpecification;
            cameraparameter.Camera.Property = _structure.CameraBaseProperty;

            return _structure;
        }

        /// <summary>
        /// 標準パラメータを設定
        /// </summary>
        /// <param name="parameter"></param>
        /// <param name="cameraparameter"></param>
        protected void SyncDefaultParameter(T parameter, CameraParameter cameraparameter)
        {
            parameter.StructVersion = parameter.FixedStructVersion;
            parameter.FileInformation = new FileInformation()
            {
                Version = parameter.FixedFileVersion,
                Name = cameraparameter.Camera.Name
            };

            parameter.CameraBaseSpecification = cameraparameter.Camera.SpecDefault;
            parameter.CameraBaseProperty = cameraparameter.Camera.PropertyDefault;
        }

        /// <summary>
        /// パラメーターをファイルから読込
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public T Load(string path)
        {
            try
            {
                T ins = new T();
                ins.SetElement(ICMSchemaUtil.Load(path));
                return ins;
            }
            catch (Exception e)
            {
                // Any exception from reading or parsing is only traced. The null return tells
                // Initialize to rebuild defaults.
                Trace.WriteLine(typeof(T).Name + " load error:" + e.Message);
                return default(T);
            }
        }

        /// <summary>
        /// パラメータをファイルに保存
        /// </summary>
        /// <param name="path"></param>
        /// <param name="instance"></param>
        public void Save(string path, T instance)
        {
            ICMSchemaUtil.Save(path, instance.GetElement());
        }
    }
}
