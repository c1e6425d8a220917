/*
 * Converts a target temperature into control temperatures for the lens, upper, lower and
 * housing-air heaters, each through a piecewise linear table of ControlTempFunc entries. It also
 * estimates a next-target adjustment from the gap between the current and the control temperature.
 * Each Get method picks the entry whose half-open range [RangeLow, RangeHigh) holds the target and
 * returns Multi * target + Add. The AddValue methods all scale currentTemp minus controlTemp by a
 * factor fixed for each heater.
 */
using System.Collections.Generic;
using System.Linq;
namespace Welbetor.LS.ICM.Model.Models.TempControlMethods
{
	using global::Welbetor.LS.ICM.Models.ModelData.Schema;

	public class Dish1TempControlMethod_20100908
	{
		#region TargetTempToControlTemp
		/// <summary>
		/// レンズヒータ制御温度の算出 20100908
		/// </summary>
		/// <param name="targetTemp_degree"></param>
		/// <returns></returns>
		public static float GetLensHeaterControlTemp(float targetTemp_degree)
		{
			// Targets below 20, or at or above 42.1 (43 - 0.9), match no entry; SingleOrDefault
			// then returns null and the call on it throws NullReferenceException. Example: 36
			// falls in [35, 37), giving 0.95 * 36 + 2.25 = 36.45.
			return (from f in lensControlTempFuncs
					where f.InRange(targetTemp_degree)
					select f).SingleOrDefault().GetControlTemp(targetTemp_degree);
		}

		/// <summary>
		/// Ranges meet end to end, so a boundary such as 35 belongs to the entry that starts there.
		/// Constants such as 45/54f are float divisions because one operand is a float literal; the
		/// integer pair 45/54 would give 0.
		/// </summary>
		private static List<ControlTempFunc> lensControlTempFuncs = new List<ControlTempFunc>
		{
			new ControlTempFunc{ RangeLow=20 ,RangeHigh =30,Multi=0.99f,Add=0.7f },
			new ControlTempFunc{ RangeLow=30 ,RangeHigh =35,Multi=1.02f,Add=-0.2f },
			new ControlTempFunc{ RangeLow=35 ,RangeHigh =37,Multi=0.95f,Add=2.25f },
			new ControlTempFunc{ RangeLow=37 ,RangeHigh =43-0.9f, Multi=45/54f, Add=197/30f },
		};

		/// <summary>
		/// 上下ヒータ制御温度の算出
		/// </summary>
		/// <param name="targetTemp_degree"></param>
		/// <returns></returns>
		public static float GetUpperHeaterControlTemp(float targetTemp_degree)
		{
			// Example: 37 lies in [35.5, 42.1), giving 34/36 * 37 + 2.6355555 ≈ 37.58.
			return (from f in upperControlTempFuncs
					where f.InRange(targetTemp_degree)
					select f).SingleOrDefault().GetControlTemp(targetTemp_degree);
		}

		private static List<ControlTempFunc> upperControlTempFuncs = new List<ControlTempFunc>
		{
			new ControlTempFunc{ RangeLow=20,RangeHigh=35.5f,Multi=1.023441f,Add=-0.1832258f },
			new ControlTempFunc{ RangeLow=35.5f,RangeHigh=43-0.9f,Multi=34/36f,Add=2.6355555f }
		};

		public static float GetLowerHeaterControlTemp(float targetTemp_degree)
		{
			// Example: 30 lies in [25, 35.5), giving 1.0089474 * 30 + 0.0623684 ≈ 30.33.
			return (from f in lowerControlTempFuncs
					where f.InRange(targetTemp_degree)
					select f).SingleOrDefault().GetControlTemp(targetTemp_degree);
		}

		private static List<ControlTempFunc> lowerControlTempFuncs = new List<ControlTempFunc>
		{
			new ControlTempFunc{ RangeLow=20,RangeHigh=25f,Multi=1,Add=0.3f},
			new ControlTempFunc{ RangeLow=25,RangeHigh=35.5f,Multi=1.0089474f,Add=0.0623684f},
			new ControlTempFunc{ RangeLow=35.5f,RangeHigh=37,Multi=28/25f,Add=-97/25f},
			new ControlTempFunc{ RangeLow=37,RangeHigh=43-0.9f, Multi = 339/300f, Add = -17/4f},
		};
		#endregion


		#region HousingAirTempToControlTemp
		/// <summary>
		/// ハウジング空気ヒータ制御温度の算出
		/// </summary>
		/// <param name="targetTemp_degree"></param>
		/// <returns></returns>
		public static float GetInHousingAirHeaterControlTemp(float targetTemp_degree)
		{
			return (from f in inHousingAirControlTempFuncs
					where f.InRange(targetTemp_degree)
					select f).SingleOrDefault().GetControlTemp(targetTemp_degree);
		}

		/// <summary>
		/// The second entry has Multi 0, so every target from 35.5 up to 42.1 maps to a fixed 33.
		/// </summary>
		private static List<ControlTempFunc> inHousingAirControlTempFuncs = new List<ControlTempFunc>
		{
			new ControlTempFunc{ RangeLow=20,RangeHigh=35.5f,Multi=0.9548387f,Add=-0.8967742f},
			new ControlTempFunc{ RangeLow=35.5f,RangeHigh=43-0.9f,Multi=0,Add=33}
		};
		#endregion


		#region AddValueToNextTarget
		/// <summary>
		/// 一次関数で近似し次目標温度推定値を算出
		/// </summary>
		/// <param name="controlTemp"></param>
		/// <param name="currentTemp"></param>
		/// <param name="varyTemp"></param>
		/// <returns></returns>
		private static float AddTargetTempEstimateValue(float controlTemp, float currentTemp, float varyTemp)
		{
			// Example: control 37 and current 36 with the lower heater factor 0.9 give (36 - 37) *
			// 0.9 = -0.9. A current value above the control value gives a positive result.
			return ((currentTemp - controlTemp) * varyTemp);
		}

		/// <summary>
		/// レンズヒータ用の次目標温度推定値を算出
		/// </summary>
		/// <param name="lens"></param>
		/// <param name="ctrlTemp"></param>
		/// <param name="currentTemp"></param>
		/// <returns></returns>
		public static float AddValueOfLensHeater(ObjectiveLens lens, float ctrlTemp, float currentTemp)
		{
			// The factor table is rebuilt on each call, and an immersion type outside these five
			// keys makes the indexer throw KeyNotFoundException. Air uses 0.23; the other four use
			// 0.45.
			Dictionary<ImmersionType, float> diffValues = new Dictionary<ImmersionType, float>();
			diffValues.Add(ImmersionType.Air, 0.23f);
			diffValues.Add(ImmersionType.DRY, 0.45f);
			diffValues.Add(ImmersionType.GLR, 0.45f);
			diffValues.Add(ImmersionType.GLW, 0.45f);
			diffValues.Add(ImmersionType.OIL, 0.45f);
			return AddTargetTempEstimateValue(ctrlTemp, currentTemp, diffValues[lens.Immersion]);
		}

		/// <summary>
		/// 上段ヒータ用の次目標温度推定値を算出
		/// </summary>
		/// <param name="ctrlTemp"></param>
		/// <param name="currentTemp"></param>
		/// <returns></returns>
		public static float AddValueOfUpperHeater(float ctrlTemp, float currentTemp)
		{
			return AddTargetTempEstimateValue(ctrlTemp, currentTemp, 0.17f);
		}

		/// <summary>
		/// 下段ヒータ用の次目標温度推定値を算出
		/// </summary>
		/// <param name="ctrlTemp"></param>
		/// <param name="currentTemp"></param>
		/// <returns></returns>
		public static float AddValueOfLowerHeater(float ctrlTemp, float currentTemp)
		{
			return AddTargetTempEstimateValue(ctrlTemp, currentTemp, 0.9f);
		}

		public static float AddValueOfHousingAirHeater(float controlTemp, float currentTemp)
		{
			// Same form as the other heaters with factor 0.16, so current 35 against control 33
			// gives 2 * 0.16 = 0.32.
			return AddTargetTempEstimateValue(controlTemp, currentTemp, 0.16f);
		}
		#endregion
	}
}
