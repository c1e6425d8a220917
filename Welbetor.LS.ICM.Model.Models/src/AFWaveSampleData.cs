using System.Collections.Generic;

namespace Welbetor.LS.ICM.Model.Models
{
	public partial class AFWaveSampleData
	{
		/// <summary>
		/// Static and parameterless, so it needs no instance. The sequence it returns is a
		/// List&lt;AFWavePeakPattern&gt; whose order follows the blocks below, so any test that
		/// picks a record by position depends on that order.
		/// </summary>
		public static IEnumerable<AFWavePeakPattern> GenAFWavePeakTable_ForTest()
		{
			// Every block below adds exactly one pattern to this list.
			List<AFWavePeakPattern> list = new List<AFWavePeakPattern>();

			{
				// The four entries are listed in ascending P, while N runs 3, 1, 2, 4, so N order
				// and array order differ. Only three of the four set Surface; the second leaves it
				// at its default.
				PeakInfo[] peaks = new PeakInfo[]
				{
					new PeakInfo
					{
						N = 3,
						P = 250000,
						I = 10000,
						Surface = ESurface.GlassLower
					},
					new PeakInfo
					{
						N = 1,
						P = 251200,
						I = 5000
					},
					new PeakInfo
					{
						N = 2,
						P = 251600,
						I = 15000,
						Surface = ESurface.GlassUpper
					},
					new PeakInfo
					{
						N = 4,
						P = 260000,
						I = 30470,
						Surface = ESurface.Medium_Air
					}
				};
				// The peaks array goes in through the constructor, and the remaining properties
				// are set by the initializer, which runs after the constructor. AF_GETRESULT_0's
				// first argument, 250243, is 243 above the first entry's P of 250000 and matches
				// none of the listed P values. The same 250243 recurs in the next four blocks with
				// different peak sets.
				AFWavePeakPattern item = new AFWavePeakPattern(peaks)
				{
					WaveCSV = "AF_20xWater_下面検出で水浸レンズ型のピーク",
					LensName = "UPLSApo20x",
					SampleName = "Dish",
					Pattern = EPattern.Fine,
					AF_GETRESULT_0 = new PeakInfo(250243, 0)
				};
				// Each block sits in its own braces so that the locals peaks and item can be
				// declared again in every block without a name clash.
				list.Add(item);
			}

			{
				PeakInfo[] peaks = new PeakInfo[]
				{
					new PeakInfo
					{
						N = 1,
						P = 250000,
						I = 30470
					},
					new PeakInfo
					{
						N = 2,
						P = 251500,
						I = 200
					}
				};
				// Marked SecondPeakLost, and AF_GETRESULT_0's first argument, 250000, equals the P
				// of the first entry.
				AFWavePeakPattern item = new AFWavePeakPattern(peaks)
				{
					WaveCSV = "AF_20x_下面検出で上面消失",
					LensName = "UPLSApo20x",
					SampleName = "Dish",
					Pattern = EPattern.SecondPeakLost,
					AF_GETRESULT_0 = new PeakInfo(250000, 0)
				};
				list.Add(item);
			}

			{
				PeakInfo[] peaks = new PeakInfo[]
				{
					new PeakInfo
					{
						N = 2,
						P = 250000,
						I = 30470,
						Surface = ESurface.GlassLower
					},
					new PeakInfo
					{
						N = 1,
						P = 251500,
						I = 30470,
						Surface = ESurface.GlassUpper
					},
					new PeakInfo
					{
						N = 3,
						P = 260000,
						I = 30470,
						Surface = ESurface.Medium_Air
					}
				};
				// Same lens, sample, pattern and 250243 as the first block, but with three entries
				// instead of four.
				AFWavePeakPattern item = new AFWavePeakPattern(peaks)
				{
					WaveCSV = "AF_20x_下面検出でディッシュ型のピーク",
					LensName = "UPLSApo20x",
					SampleName = "Dish",
					Pattern = EPattern.Fine,
					AF_GETRESULT_0 = new PeakInfo(250243, 0)
				};
				list.Add(item);
			}

			{
				// The first two P values are only 100 apart (250000 and 250100). The second entry
				// has the higher I, 21000 against 20000, and no Surface.
				PeakInfo[] peaks = new PeakInfo[]
				{
					new PeakInfo
					{
						N = 2,
						P = 250000,
						I = 20000,
						Surface = ESurface.GlassLower
					},
					new PeakInfo
					{
						N = 1,
						P = 250100,
						I = 21000
					},
					new PeakInfo
					{
						N = 3,
						P = 260000,
						I = 30470,
						Surface = ESurface.Medium_Air
					}
				};
				// SampleName is "Prepared Slide" here, while Pattern and AF_GETRESULT_0 stay the
				// same as in the dish blocks above.
				AFWavePeakPattern item = new AFWavePeakPattern(peaks)
				{
					WaveCSV = "AF_20x_下面検出でスライド",
					LensName = "UPLSApo20x",
					SampleName = "Prepared Slide",
					Pattern = EPattern.Fine,
					AF_GETRESULT_0 = new PeakInfo(250243, 0)
				};
				list.Add(item);
			}

			{
				// From this block to the end, every entry sets Ix and PosRel. Here PosRel is P
				// minus the first entry's P: 251500 − 250000 = 1500 and 260000 − 250000 = 10000.
				// No entry here gives a Surface.
				PeakInfo[] peaks = new PeakInfo[]
				{
					new PeakInfo
					{
						N = 2,
						P = 250000,
						I = 30470,
						Ix = 2,
						IR = 1f,
						PosRel = 0
					},
					new PeakInfo
					{
						N = 1,
						P = 251500,
						I = 30470,
						Ix = 3,
						IR = 1f,
						PosRel = 1500
					},
					new PeakInfo
					{
						N = 3,
						P = 260000,
						I = 30470,
						Ix = 5,
						IR = 1f,
						PosRel = 10000
					}
				};
				// Uses the same three P values as the all-30470 block above, but with a Prepared
				// Slide sample and no Surface values, and keeps 250243.
				AFWavePeakPattern item = new AFWavePeakPattern(peaks)
				{
					WaveCSV = "AF_20x_1面検出でディッシュ型のピーク",
					LensName = "UPLSApo20x",
					SampleName = "Prepared Slide",
					Pattern = EPattern.Fine,
					AF_GETRESULT_0 = new PeakInfo(250243, 0)
				};
				list.Add(item);
			}

			{
				// Ten entries, with Ix counting 1 to 10 in array order while N is scattered.
				// PosRel again is P minus the first P, e.g. 249165 − 248835 = 330 and 260225 −
				// 248835 = 11390.
				PeakInfo[] peaks = new PeakInfo[]
				{
					new PeakInfo
					{
						N = 4,
						P = 248835,
						I = 2656,
						Ix = 1,
						IR = 0.085199f,
						PosRel = 0
					},
					new PeakInfo
					{
						N = 2,
						P = 249045,
						I = 30470,
						Ix = 2,
						IR = 0.977417f,
						PosRel = 210
					},
					new PeakInfo
					{
						N = 1,
						P = 249165,
						I = 31174,
						Ix = 3,
						IR = 1f,
						PosRel = 330
					},
					new PeakInfo
					{
						N = 5,
						P = 249745,
						I = 1420,
						Ix = 4,
						IR = 0.045551f,
						PosRel = 910
					},
					new PeakInfo
					{
						N = 3,
						P = 250245,
						I = 4390,
						Ix = 5,
						IR = 0.140823f,
						PosRel = 1410
					},
					new PeakInfo
					{
						N = 9,
						P = 251415,
						I = 64,
						Ix = 6,
						IR = 0.002053f,
						PosRel = 2580
					},
					new PeakInfo
					{
						N = 7,
						P = 251555,
						I = 89,
						Ix = 7,
						IR = 0.002855f,
						PosRel = 2720
					},
					new PeakInfo
					{
						N = 8,
						P = 251685,
						I = 89,
						Ix = 8,
						IR = 0.002855f,
						PosRel = 2850
					},
					new PeakInfo
					{
						N = 6,
						P = 251825,
						I = 115,
						Ix = 9,
						IR = 0.003689f,
						PosRel = 2990
					},
					new PeakInfo
					{
						N = 10,
						P = 260225,
						I = 44,
						Ix = 10,
						IR = 0.001411f,
						PosRel = 11390
					}
				};
				// A Divide record whose 250243 lies between the entries at 249745 and 250245, just
				// 2 below the latter.
				AFWavePeakPattern item = new AFWavePeakPattern(peaks)
				{
					WaveCSV = "AF_10x_割_2013-05-31T14-14-33",
					LensName = "UPLSApo10x2",
					SampleName = "Dish",
					Pattern = EPattern.Divide,
					AF_GETRESULT_0 = new PeakInfo(250243, 0)
				};
				list.Add(item);
			}

			{
				// Two entries 1220 apart in P (247910 − 246690), which is the PosRel of the
				// second.
				PeakInfo[] peaks = new PeakInfo[]
				{
					new PeakInfo
					{
						N = 1,
						P = 246690,
						I = 32736,
						Ix = 1,
						IR = 1f,
						PosRel = 0
					},
					new PeakInfo
					{
						N = 2,
						P = 247910,
						I = 23740,
						Ix = 2,
						IR = 0.725196f,
						PosRel = 1220
					}
				};
				// 247912 is 2 above the second entry's P of 247910.
				AFWavePeakPattern item = new AFWavePeakPattern(peaks)
				{
					WaveCSV = "AF_10x_水無_2013-05-29T10-56-29",
					LensName = "UPLSApo10x2",
					SampleName = "Dish",
					Pattern = EPattern.MediumNone,
					AF_GETRESULT_0 = new PeakInfo(247912, 0)
				};
				list.Add(item);
			}

			{
				PeakInfo[] peaks = new PeakInfo[]
				{
					new PeakInfo
					{
						N = 1,
						P = 250336,
						I = 32736,
						Ix = 1,
						IR = 1f,
						PosRel = 0
					},
					new PeakInfo
					{
						N = 2,
						P = 251306,
						I = 743,
						Ix = 2,
						IR = 0.022697f,
						PosRel = 970
					},
					new PeakInfo
					{
						N = 5,
						P = 251816,
						I = 362,
						Ix = 3,
						IR = 0.011058f,
						PosRel = 1480
					},
					new PeakInfo
					{
						N = 3,
						P = 251966,
						I = 387,
						Ix = 4,
						IR = 0.011822f,
						PosRel = 1630
					},
					new PeakInfo
					{
						N = 4,
						P = 252076,
						I = 366,
						Ix = 5,
						IR = 0.01118f,
						PosRel = 1740
					},
					new PeakInfo
					{
						N = 6,
						P = 252146,
						I = 348,
						Ix = 6,
						IR = 0.010631f,
						PosRel = 1810
					},
					new PeakInfo
					{
						N = 7,
						P = 252216,
						I = 344,
						Ix = 7,
						IR = 0.010508f,
						PosRel = 1880
					},
					new PeakInfo
					{
						N = 8,
						P = 252326,
						I = 344,
						Ix = 8,
						IR = 0.010508f,
						PosRel = 1990
					},
					new PeakInfo
					{
						N = 9,
						P = 252476,
						I = 334,
						Ix = 9,
						IR = 0.010203f,
						PosRel = 2140
					}
				};
				// 250339 is 3 above the first entry's P of 250336.
				AFWavePeakPattern item = new AFWavePeakPattern(peaks)
				{
					WaveCSV = "AF_10xDry_Dish_2013-06-10T17-36-15",
					LensName = "UPLSApo10x2",
					SampleName = "Dish",
					Pattern = EPattern.Fine,
					AF_GETRESULT_0 = new PeakInfo(250339, 0)
				};
				list.Add(item);
			}

			{
				// Three entries lying within 130 of each other in P.
				PeakInfo[] peaks = new PeakInfo[]
				{
					new PeakInfo
					{
						N = 1,
						P = 249601,
						I = 5056,
						Ix = 1,
						IR = 1f,
						PosRel = 0
					},
					new PeakInfo
					{
						N = 2,
						P = 249681,
						I = 1920,
						Ix = 2,
						IR = 0.379747f,
						PosRel = 80
					},
					new PeakInfo
					{
						N = 3,
						P = 249731,
						I = 1440,
						Ix = 3,
						IR = 0.28481f,
						PosRel = 130
					}
				};
				// 249605 is 4 above the first entry's P, 249601.
				AFWavePeakPattern item = new AFWavePeakPattern(peaks)
				{
					WaveCSV = "AF_100x_Oil無_2013-05-29T15-49-15",
					LensName = "UPLSApo100xO",
					SampleName = "Dish",
					Pattern = EPattern.ImmersionNone,
					AF_GETRESULT_0 = new PeakInfo(249605, 0)
				};
				list.Add(item);
			}

			{
				PeakInfo[] peaks = new PeakInfo[]
				{
					new PeakInfo
					{
						N = 1,
						P = 250319,
						I = 5344,
						Ix = 1,
						IR = 1f,
						PosRel = 0
					},
					new PeakInfo
					{
						N = 2,
						P = 250399,
						I = 544,
						Ix = 2,
						IR = 0.101796f,
						PosRel = 80
					},
					new PeakInfo
					{
						N = 3,
						P = 250429,
						I = 544,
						Ix = 3,
						IR = 0.101796f,
						PosRel = 110
					}
				};
				// 250302 is 17 below the first P, 250319, so it lies below every P in this block.
				AFWavePeakPattern item = new AFWavePeakPattern(peaks)
				{
					WaveCSV = "AF_100x_正常_2013-05-29T15-51-50",
					LensName = "UPLSApo100xO",
					SampleName = "Dish",
					Pattern = EPattern.Fine,
					AF_GETRESULT_0 = new PeakInfo(250302, 0)
				};
				list.Add(item);
			}

			{
				// A single entry, so the array has length one.
				PeakInfo[] peaks = new PeakInfo[]
				{
					new PeakInfo
					{
						N = 1,
						P = 248364,
						I = 32736,
						Ix = 1,
						IR = 1f,
						PosRel = 0
					}
				};
				// 248362 is 2 below the only entry's P of 248364.
				AFWavePeakPattern item = new AFWavePeakPattern(peaks)
				{
					WaveCSV = "AF_100x_水無_2013-05-29T15-15-49",
					LensName = "UPLSApo100xO",
					SampleName = "Dish",
					Pattern = EPattern.MediumNone,
					AF_GETRESULT_0 = new PeakInfo(248362, 0)
				};
				list.Add(item);
			}

			{
				// The second entry's P, 250330, is lower than the first's, 250361, so this array
				// is not in ascending P as most others are.
				PeakInfo[] peaks = new PeakInfo[]
				{
					new PeakInfo
					{
						N = 1,
						P = 250361,
						I = 25088,
						Ix = 1,
						IR = 1f,
						PosRel = 0
					},
					new PeakInfo
					{
						N = 2,
						P = 250330,
						I = 17800,
						Ix = 2,
						IR = 0.7f,
						PosRel = 30
					},
					new PeakInfo
					{
						N = 3,
						P = 250481,
						I = 800,
						Ix = 3,
						IR = 0.031888f,
						PosRel = 120
					}
				};
				// AF_GETRESULT_0's first argument, 250330, equals the second entry's P rather than
				// the first's.
				AFWavePeakPattern item = new AFWavePeakPattern(peaks)
				{
					WaveCSV = "AF_100x_割_2013-05-29T15-56-24",
					LensName = "UPLSApo100xO",
					SampleName = "Dish",
					Pattern = EPattern.Divide,
					AF_GETRESULT_0 = new PeakInfo(250330, 0)
				};
				list.Add(item);
			}

			{
				// N runs 2, 1 while Ix runs 1, 2; the entry with N of 1 has the larger I, 1696.
				PeakInfo[] peaks = new PeakInfo[]
				{
					new PeakInfo
					{
						N = 2,
						P = 242013,
						I = 1024,
						Ix = 1,
						IR = 0.603774f,
						PosRel = 0
					},
					new PeakInfo
					{
						N = 1,
						P = 242123,
						I = 1696,
						Ix = 2,
						IR = 1f,
						PosRel = 110
					}
				};
				// 242012 is 1 below the first entry's P of 242013.
				AFWavePeakPattern item = new AFWavePeakPattern(peaks)
				{
					WaveCSV = "AF_100x_低SN異常_2013-05-29T15-41-20",
					LensName = "UPLSApo100xO",
					SampleName = "Dish",
					Pattern = EPattern.Fine,
					AF_GETRESULT_0 = new PeakInfo(242012, 0)
				};
				list.Add(item);
			}

			{
				PeakInfo[] peaks = new PeakInfo[]
				{
					new PeakInfo
					{
						N = 1,
						P = 248549,
						I = 32736,
						Ix = 1,
						IR = 1f,
						PosRel = 0
					},
					new PeakInfo
					{
						N = 2,
						P = 249683,
						I = 5184,
						Ix = 2,
						IR = 0.158358f,
						PosRel = 1134
					}
				};
				AFWavePeakPattern item = new AFWavePeakPattern(peaks)
				{
					WaveCSV = "AF_2013-04-17T10-13-54_Dish_Silicone_30x_失敗",
					LensName = "UPLSAPO30XS",
					SampleName = "Dish",
					Pattern = EPattern.ImmersionNone,
					AF_GETRESULT_0 = new PeakInfo(248549, 0)
				};
				list.Add(item);
			}

			{
				// The entry with N of 1 has both the higher I, 32736, and the larger P; PosRel
				// 2091 is 249570 − 247479.
				PeakInfo[] peaks = new PeakInfo[]
				{
					new PeakInfo
					{
						N = 2,
						P = 247479,
						I = 22215,
						Ix = 1,
						IR = 0.678611f,
						PosRel = 0
					},
					new PeakInfo
					{
						N = 1,
						P = 249570,
						I = 32736,
						Ix = 2,
						IR = 1f,
						PosRel = 2091
					}
				};
				// 249570 equals the second entry's P, the one with N of 1.
				AFWavePeakPattern item = new AFWavePeakPattern(peaks)
				{
					WaveCSV = "AF_2013-04-19T11-26-08_Dish_Silicone_30x_成功上面サチ",
					LensName = "UPLSAPO30XS",
					SampleName = "Dish",
					Pattern = EPattern.MediumNone,
					AF_GETRESULT_0 = new PeakInfo(249570, 0)
				};
				list.Add(item);
			}

			{
				// PosRel 1632 is 249090 − 247458.
				PeakInfo[] peaks = new PeakInfo[]
				{
					new PeakInfo
					{
						N = 2,
						P = 247458,
						I = 5376,
						Ix = 1,
						IR = 0.292922f,
						PosRel = 0
					},
					new PeakInfo
					{
						N = 1,
						P = 249090,
						I = 18353,
						Ix = 2,
						IR = 1f,
						PosRel = 1632
					}
				};
				// 249090 equals the second entry's P.
				AFWavePeakPattern item = new AFWavePeakPattern(peaks)
				{
					WaveCSV = "AF_2013-04-23T09-28-03_Dish_Silicone_30x_成功",
					LensName = "UPLSAPO30XS",
					SampleName = "Dish",
					Pattern = EPattern.Fine,
					AF_GETRESULT_0 = new PeakInfo(249090, 0)
				};
				list.Add(item);
			}

			{
				// Ix values here are 1 and 7 rather than consecutive; PosRel 1627 is 248803 −
				// 247176.
				PeakInfo[] peaks = new PeakInfo[]
				{
					new PeakInfo
					{
						N = 2,
						P = 247176,
						I = 1589,
						Ix = 1,
						IR = 0.26796f,
						PosRel = 0
					},
					new PeakInfo
					{
						N = 1,
						P = 248803,
						I = 5930,
						Ix = 7,
						IR = 1f,
						PosRel = 1627
					}
				};
				// 248803 equals the second entry's P; LensName differs from the three blocks
				// above.
				AFWavePeakPattern item = new AFWavePeakPattern(peaks)
				{
					WaveCSV = "AF_2013-04-23T09-32-39_Dish_Silicone_60x_成功",
					LensName = "UPLSAPO60XS",
					SampleName = "Dish",
					Pattern = EPattern.Fine,
					AF_GETRESULT_0 = new PeakInfo(248803, 0)
				};
				list.Add(item);
			}

			{
				// From here to the end, entries set Surface alongside Ix and PosRel but leave IR
				// unset. PosRel 6000 is 252000 − 246000.
				PeakInfo[] peaks = new PeakInfo[]
				{
					new PeakInfo
					{
						N = 1,
						P = 246000,
						I = 15000,
						Ix = 1,
						PosRel = 0,
						Surface = ESurface.GlassLower
					},
					new PeakInfo
					{
						N = 2,
						P = 252000,
						I = 30000,
						Ix = 2,
						PosRel = 6000,
						Surface = ESurface.Medium_Air
					}
				};
				// AF_GETRESULT_0 is 252000, the P of the second entry, whose Surface is
				// Medium_Air.
				AFWavePeakPattern item = new AFWavePeakPattern(peaks)
				{
					WaveCSV = "自作 水浸 上面喪失 培地少 空気界面",
					LensName = "UPLSApo60xW",
					SampleName = "Dish",
					Pattern = EPattern.SecondPeakLost,
					AF_GETRESULT_0 = new PeakInfo(252000, 0)
				};
				list.Add(item);
			}

			{
				PeakInfo[] peaks = new PeakInfo[]
				{
					new PeakInfo
					{
						N = 1,
						P = 246000,
						I = 15000,
						Ix = 1,
						PosRel = 0,
						Surface = ESurface.GlassLower
					},
					new PeakInfo
					{
						N = 2,
						P = 247200,
						I = 32736,
						Ix = 2,
						PosRel = 1200,
						Surface = ESurface.GlassUpper
					}
				};
				// MediumNone with 246000, the first entry's P, marked GlassLower.
				AFWavePeakPattern item = new AFWavePeakPattern(peaks)
				{
					WaveCSV = "自作 水浸 培地無",
					LensName = "UPLSApo60xW",
					SampleName = "Dish",
					Pattern = EPattern.MediumNone,
					AF_GETRESULT_0 = new PeakInfo(246000, 0)
				};
				list.Add(item);
			}

			{
				PeakInfo[] peaks = new PeakInfo[]
				{
					new PeakInfo
					{
						N = 1,
						P = 246000,
						I = 32763,
						Ix = 1,
						PosRel = 0,
						Surface = ESurface.GlassLower
					},
					new PeakInfo
					{
						N = 2,
						P = 247200,
						I = 15000,
						Ix = 2,
						PosRel = 1200,
						Surface = ESurface.GlassUpper
					}
				};
				// Same P values as the block above, but Fine with 247200, the P of the second
				// entry, marked GlassUpper.
				AFWavePeakPattern item = new AFWavePeakPattern(peaks)
				{
					WaveCSV = "自作 水浸",
					LensName = "UPLSApo60xW",
					SampleName = "Dish",
					Pattern = EPattern.Fine,
					AF_GETRESULT_0 = new PeakInfo(247200, 0)
				};
				list.Add(item);
			}

			{
				// A single entry marked GlassLower.
				PeakInfo[] peaks = new PeakInfo[]
				{
					new PeakInfo
					{
						N = 1,
						P = 246000,
						I = 25000,
						Ix = 1,
						PosRel = 0,
						Surface = ESurface.GlassLower
					}
				};
				// 246000 equals the only entry's P.
				AFWavePeakPattern item = new AFWavePeakPattern(peaks)
				{
					WaveCSV = "自作 水浸 上面喪失",
					LensName = "UPLSApo60xW",
					SampleName = "Dish",
					Pattern = EPattern.SecondPeakLost,
					AF_GETRESULT_0 = new PeakInfo(246000, 0)
				};
				list.Add(item);
			}

			// Returns the concrete List typed as IEnumerable, so nothing is deferred and the
			// caller can enumerate all 21 records more than once.
			return list;
		}
	}
}
