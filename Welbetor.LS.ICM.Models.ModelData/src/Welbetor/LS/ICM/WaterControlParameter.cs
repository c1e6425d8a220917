using Welbetor.LS.ICM
.Util;

namespace Welbetor.LS.ICM
.Models.ModelData.Schema
{
		/// <summary>
		/// 水位制御に関するパラメータ
		/// </summary>
		public class WaterControlParameter : ElementsConvertible
		{
				/// <summary>ユニット= {0 : Unit1, 1 : Unit2}</summary>
				public int Unit { get; set; }
				/// <summary>経路= {0 : 水位制御用インジェクター}※{1 : 採取用シリンジ（未実装）}</summary>
				public int Route { get; set; }
				/// <summary>シリンジ移送量 [uL]</summary>
				public int PumpTime { get; set; }
				/// <summary>Bubble発生時情報= {true : 未設定/あるいは、Bubbleスキップ}{false:常にエラー例外}</summary>
				public bool NoBubbles { get; set; }
		}
}
