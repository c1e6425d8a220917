using System.Xml.Linq;
using System;
using System.Collections.Generic;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// List of ILightSource.
    /// </summary>
    [Serializable]
    public class LightSourceList : List<ILightSource>
    {
        #region GetInstace,GetElement

        /// <summary>
        /// XElement Name (Can not be change)
        /// </summary>
        public const string Element_Name = "LightSourceList";

        /// <summary>
        /// Get light source from index
        /// </summary>
        /// <param name="index">index</param>
        /// <returns>light source. not present, null</returns>
        public ILightSource GetLightSource(int index)
        {
            // Returns the first source whose LightSourceIndex matches, so duplicate indexes hide
            // later entries; the index is not the list position.
            foreach (ILightSource l in this)
            {
                if (l.LightSourceIndex == index)
                {
                    return l;
                }
            }
            return null;
        }

        /// <summary>
        /// Get light source from name
        /// </summary>
        /// <param name="name">light source name</param>
        /// <returns>first light source of that name. not present, null</returns>
        public ILightSource GetLightSource(string name)
        {
            foreach (ILightSource l in this)
            {
                if (l.Name == name)
                {
                    return l;
                }
            }
            return null;
        }

        /// <summary>
        /// Get the laser of the wavelength a light source name begins with ("488nm/60mW" gives 488),
        /// for a channel whose laser was replaced by one of another power.
        /// </summary>
        /// <param name="name">light source name</param>
        /// <returns>first laser of that wavelength. no wavelength in the name or no such laser, null</returns>
        public ILightSource GetSameWaveLengthLaserSource(string name)
        {
            var match = System.Text.RegularExpressions.Regex.Match(name ?? string.Empty, @"^\s*(\d+)\s*nm");
            if (!match.Success)
            {
                return null;
            }
            int waveLength = int.Parse(match.Groups[1].Value);
            foreach (ILightSource l in this)
            {
                if (l is Laser && l.GetWaveLength() == waveLength)
                {
                    return l;
                }
            }
            return null;
        }

        /// <summary>
        /// Get instance from XElement
        /// </summary>
        /// <param name="element">XElement to use</param>
        public static LightSourceList GetInstance(XElement element)
        {
            LightSourceList ll = new LightSourceList();
            ll.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return ll;
        }

        /// <summary>
        /// Create XElement
        /// </summary>
        /// <returns>XElement</returns>
        public XElement GetElement()
        {
            XElement element = new XElement(ICMSchemaUtil.NS + Element_Name);
            for (int i = 0; i < this.Count; i++)
            {
                // Each ILightSource writes its own element, whose name must be "Laser" or "Lamp"
                // in the same namespace for it to be read back.
                element.Add(this[i].GetElement());
            }
            return element;
        }

        /// <summary>
        /// Set elements from XElement.
        /// </summary>
        /// <param name="element">XElement to use</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Only Laser and Lamp children are read; any other child element is silently skipped.
            foreach (XElement childEle in element.Elements())
            {
                if (childEle.Name == ns + "Laser")
                {
                    this.Add(Laser.GetInstance(childEle));
                    continue;
                }
                if (childEle.Name == ns + "Lamp")
                {
                    this.Add(Lamp.GetInstance(childEle));
                    continue;
                }
            }
        }
        #endregion

        #region GenDefault

        /// <summary>
        /// Create defalut instance
        /// </summary>
        /// <returns>new instance</returns>
        public static LightSourceList GenDefaultICM()
        {
            // Indexes start at 1 and follow list order: 405 nm = 1, 488 nm = 2, 561 nm = 3, 640 nm
            // = 4, lamp = 5.
            LightSourceList lightSourceList = new LightSourceList();

            Laser _405nm = Laser.GenDefault_405nm();
            _405nm.LightSourceIndex = 1;
            lightSourceList.Add(_405nm);

            Laser _488nm = Laser.GenDefault_488nm();
            _488nm.LightSourceIndex = 2;
            lightSourceList.Add(_488nm);

            Laser _561nm = Laser.GenDefault_561nm();
            _561nm.LightSourceIndex = 3;
            lightSourceList.Add(_561nm);

            Laser _640nm = Laser.GenDefault_640nm();
            _640nm.LightSourceIndex = 4;
            lightSourceList.Add(_640nm);

            Lamp lamp = Lamp.GenDefault();
            lamp.LightSourceIndex = 5;
            lightSourceList.Add(lamp);

            return lightSourceList;
        }

        /// <summary>
        /// Get all light source object on ICM.
        /// </summary>
        /// <returns>light souce collection</returns>
        /// <summary>The plain list of all light sources (005 TargetEquipmentInfo falls back to it): the ICM one.</summary>
        public static LightSourceList GetAllLightSource()
        {
            return GetAllLightSourceICM();
        }

        public static LightSourceList GetAllLightSourceICM()
        {
            // Currently the same set as the ICM default.
            return GenDefaultICM();
        }

        /// <summary>
        /// Create defalut instance
        /// </summary>
        /// <returns>new instance</returns>
        public static LightSourceList GenDefaultCV1000()
        {
            // CV1000 has no 640 nm laser, so the lamp takes index 4 instead of 5.
            LightSourceList lightSourceList = new LightSourceList();

            Laser _405nm = Laser.GenDefault_405nm();
            _405nm.LightSourceIndex = 1;
            lightSourceList.Add(_405nm);

            Laser _488nm = Laser.GenDefault_488nm();
            _488nm.LightSourceIndex = 2;
            lightSourceList.Add(_488nm);

            Laser _561nm = Laser.GenDefault_561nm();
            _561nm.LightSourceIndex = 3;
            lightSourceList.Add(_561nm);

            Lamp lamp = Lamp.GenDefault();
            lamp.LightSourceIndex = 4;
            lightSourceList.Add(lamp);

            return lightSourceList;
        }

        /// <summary>
        /// Get all light source object on CV1000.
        /// </summary>
        /// <returns>light soruce collection</returns>
        public static LightSourceList GetAllLightSourceCV1000()
        {
            LightSourceList lightSourceList = new LightSourceList();

            Laser _405nm = Laser.GenDefault_405nm();
            _405nm.LightSourceIndex = 1;
            lightSourceList.Add(_405nm);

            Laser _488nm = Laser.GenDefault_488nm();
            _488nm.LightSourceIndex = 2;
            lightSourceList.Add(_488nm);

            // Unlike GenDefaultCV1000, this uses the CV1000-specific 561 nm default, so the "all"
            // list and the default list can differ in that laser.
            Laser _561nm = Laser.GenDefault_CV1k_561nm();
            _561nm.LightSourceIndex = 3;
            lightSourceList.Add(_561nm);

            Lamp lamp = Lamp.GenDefault();
            lamp.LightSourceIndex = 4;
            lightSourceList.Add(lamp);

            return lightSourceList;
        }
        #endregion
    }
}
