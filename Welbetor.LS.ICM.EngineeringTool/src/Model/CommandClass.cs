/*
 * Defines a serializable catalogue of commands: CommandList is a list of ICMCommand entries, and
 * each carries a name, Japanese and English titles, and a list of details with function and
 * comment text in both languages.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;


namespace Welbetor.LS.ICM.EngineeringTool.Model
{
    [Serializable]
    public class CommandList : List<ICMCommand>
    {
        public CommandList() : base()
        {
        }
    }

    [Serializable]
    public class ICMCommand
    {
        public ICMCommand()
            : base()
        {
        }
        public string Name { get; set; }
        public string Title_JP { get; set; }
        public string Title_EN { get; set; }
        /// <summary>
        /// The constructor does not create this list, so it stays null until it is assigned.
        /// </summary>
        public List<ICMCommandDetail> Details { get; set; }
    }

    [Serializable]
    public class ICMCommandDetail
    {
        public ICMCommandDetail() : base()
        {
        }
        public string Detail { get; set; }
        public string Function_JP { get; set; }
        public string Function_EN { get; set; }
        public string Comment_JP { get; set; }
        public string Comment_EN { get; set; }


    }
}
