/*
 * Holds one board group for the firmware writing settings: its board type, display name and an
 * observable list of board rows.
 */
using System;
using System.Xml.Serialization;

namespace Welbetor.LS.ICM.EngineeringTool.Model
{
    [Serializable]
    public class BoardData
    {
        /// <summary>
        /// Leaves Data null; only the two-argument constructor creates an empty list.
        /// </summary>
        public BoardData() { }
        public BoardData(E_BoardType boardType, string name)
        {
            this.BoardType = boardType;
            this.Name = name;
            this.Data = new System.Collections.ObjectModel.ObservableCollection<ViewModel.BoardList>();
        }
        public E_BoardType BoardType { get; set; }
        public String Name { get; set; }
        public System.Collections.ObjectModel.ObservableCollection<ViewModel.BoardList> Data { get; set; }
    }
}
