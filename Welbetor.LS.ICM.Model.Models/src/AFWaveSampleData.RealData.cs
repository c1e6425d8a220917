using System.Collections.Generic;

namespace Welbetor.LS.ICM.Model.Models
{
    public partial class AFWaveSampleData
    {
        /// <summary>
        /// Returns the whole table eagerly. The list is filled before the return and nothing is
        /// deferred with yield, so every pattern is built before the caller sees the first one.
        /// Callers enumerate entries in the exact order of the Add calls below, repeated blocks
        /// included. Moving a block changes that order, and anything that matches entries by
        /// position in the sequence shifts with it.
        /// </summary>
        public static IEnumerable<AFWavePeakPattern> GenAFWavePeakTable_FromRealData()
        {
            // Starts empty and is only appended to. Nothing below sorts, filters or removes
            // entries, so blocks that repeat an earlier block value for value become separate
            // entries with equal values in the result.
            List<AFWavePeakPattern> wave = new List<AFWavePeakPattern>();

            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 249174, I = 32736, Ix = 1, IR = 1, PosRel = 0 },
                        new PeakInfo { N = 3, P = 249974, I = 1528, Ix = 2, IR = 0.046676f, PosRel = 800 },
                        new PeakInfo { N = 2, P = 259374, I = 6144, Ix = 3, IR = 0.187683f, PosRel = 10200 },
                        new PeakInfo { N = 4, P = 260024, I = 71, Ix = 4, IR = 0.002169f, PosRel = 10850 },
                        new PeakInfo { N = 5, P = 260154, I = 53, Ix = 5, IR = 0.001619f, PosRel = 10980 },
                        new PeakInfo { N = 6, P = 260324, I = 35, Ix = 6, IR = 0.001069f, PosRel = 11150 },
                    })
            {
                // The initializer runs only after the constructor has received the array, so the
                // constructor cannot read WaveCSV, LensName, SampleName, Pattern or
                // AF_GETRESULT_0. The first argument of AF_GETRESULT_0, 259375, sits one above the
                // P of the N = 2 entry (259374), not at the largest peak.
                WaveCSV = "copy AF_10x_2013-05-29T11-07-46",
                LensName = "PLAPON2X",
                SampleName = "Microplate",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(259375, 0),
            });
                       

            // Same peak values, WaveCSV, SampleName, Pattern and AF_GETRESULT_0 as the block
            // above; only LensName differs. Each block builds its own PeakInfo array, so a change
            // to these numbers has to be made in every copy to keep the copies matching.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 249174, I = 32736, Ix = 1, IR = 1,  PosRel = 0 },
					    new PeakInfo { N = 3, P = 249974, I = 1528,  Ix = 2, IR = 0.046676f, PosRel = 800 },
					    new PeakInfo { N = 2, P = 259374, I = 6144,  Ix = 3, IR = 0.187683f, PosRel = 10200 },
					    new PeakInfo { N = 4, P = 260024, I = 71,    Ix = 4, IR = 0.002169f, PosRel = 10850 },
					    new PeakInfo { N = 5, P = 260154, I = 53,    Ix = 5, IR = 0.001619f, PosRel = 10980 },
					    new PeakInfo { N = 6, P = 260324, I = 35,    Ix = 6, IR = 0.001069f, PosRel = 11150 },
                    })
            {
                // LensName is the only property that sets this entry apart from its neighbours. A
                // lookup by WaveCSV alone finds several entries with this same text.
                WaveCSV = "copy AF_10x_2013-05-29T11-07-46",
                LensName = "UPLSAPO4X",
                SampleName = "Microplate",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(259375, 0),
            });
         
         
            // Third copy of the shared peak list. PosRel again follows P − 249174, ending at
            // 260324 − 249174 = 11150 for the last entry.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 249174, I = 32736, Ix = 1, IR = 1, PosRel = 0 },
					    new PeakInfo { N = 3, P = 249974, I = 1528,  Ix = 2, IR = 0.046676f, PosRel = 800 },
					    new PeakInfo { N = 2, P = 259374, I = 6144,  Ix = 3, IR = 0.187683f, PosRel = 10200 },
					    new PeakInfo { N = 4, P = 260024, I = 71,    Ix = 4, IR = 0.002169f, PosRel = 10850 },
					    new PeakInfo { N = 5, P = 260154, I = 53,    Ix = 5, IR = 0.001619f, PosRel = 10980 },
					    new PeakInfo { N = 6, P = 260324, I = 35,    Ix = 6, IR = 0.001069f, PosRel = 11150 },
                    })
            {
                WaveCSV = "copy AF_10x_2013-05-29T11-07-46",
                LensName = "UPLSApo10x2",
                SampleName = "Microplate",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(259375, 0),
            });
          
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                       new PeakInfo { N = 1, P = 249174, I = 32736, Ix = 1, IR = 1, PosRel = 0 },
                        new PeakInfo { N = 3, P = 249974, I = 1528, Ix = 2, IR = 0.046676f, PosRel = 800 },
                        new PeakInfo { N = 2, P = 259374, I = 6144, Ix = 3, IR = 0.187683f, PosRel = 10200 },
                        new PeakInfo { N = 4, P = 260024, I = 71, Ix = 4, IR = 0.002169f, PosRel = 10850 },
                        new PeakInfo { N = 5, P = 260154, I = 53, Ix = 5, IR = 0.001619f, PosRel = 10980 },
                        new PeakInfo { N = 6, P = 260324, I = 35, Ix = 6, IR = 0.001069f, PosRel = 11150 },
                    })
            {
                WaveCSV = "copy AF_10x_2013-05-29T11-07-46",
                LensName = "UPLFLN10X2PH",
                SampleName = "Microplate",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(259375, 0),
            });


            // Another copy that differs only in LensName. Ix stays in listed order, which here is
            // also ascending P, while N runs 1, 3, 2, 4, 5, 6 because it follows I.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 249174, I = 32736, Ix = 1, IR = 1, PosRel = 0 },
					    new PeakInfo { N = 3, P = 249974, I = 1528,  Ix = 2, IR = 0.046676f, PosRel = 800 },
					    new PeakInfo { N = 2, P = 259374, I = 6144,  Ix = 3, IR = 0.187683f, PosRel = 10200 },
					    new PeakInfo { N = 4, P = 260024, I = 71,    Ix = 4, IR = 0.002169f, PosRel = 10850 },
					    new PeakInfo { N = 5, P = 260154, I = 53,    Ix = 5, IR = 0.001619f, PosRel = 10980 },
					    new PeakInfo { N = 6, P = 260324, I = 35,    Ix = 6, IR = 0.001069f, PosRel = 11150 },
                    })
            {
                WaveCSV = "copy AF_10x_2013-05-29T11-07-46",
                LensName = "UCPLFLN20X",
                SampleName = "Microplate",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(259375, 0),
            });


            // Sixth copy of the shared list. AF_GETRESULT_0 is created with its own new PeakInfo
            // in every block, so no two entries share that object, even where the values match.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                         new PeakInfo { N = 1, P = 249174, I = 32736, Ix = 1, IR = 1, PosRel = 0 },
					    new PeakInfo { N = 3, P = 249974, I = 1528,  Ix = 2, IR = 0.046676f, PosRel = 800 },
					    new PeakInfo { N = 2, P = 259374, I = 6144,  Ix = 3, IR = 0.187683f, PosRel = 10200 },
					    new PeakInfo { N = 4, P = 260024, I = 71,    Ix = 4, IR = 0.002169f, PosRel = 10850 },
					    new PeakInfo { N = 5, P = 260154, I = 53,    Ix = 5, IR = 0.001619f, PosRel = 10980 },
					    new PeakInfo { N = 6, P = 260324, I = 35,    Ix = 6, IR = 0.001069f, PosRel = 11150 },
                    })
            {
                WaveCSV = "copy AF_10x_2013-05-29T11-07-46",
                LensName = "LUCPLFLN40X",
                SampleName = "Microplate",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(259375, 0),
            });

            
            // Last of the seven Microplate blocks that share these peaks, this WaveCSV text and
            // AF_GETRESULT_0 259375. The next block keeps the first two peaks but moves the
            // others.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 249174, I = 32736, Ix = 1, IR = 1, PosRel = 0 },
                        new PeakInfo { N = 3, P = 249974, I = 1528, Ix = 2, IR = 0.046676f, PosRel = 800 },
                        new PeakInfo { N = 2, P = 259374, I = 6144, Ix = 3, IR = 0.187683f, PosRel = 10200 },
                        new PeakInfo { N = 4, P = 260024, I = 71, Ix = 4, IR = 0.002169f, PosRel = 10850 },
                        new PeakInfo { N = 5, P = 260154, I = 53, Ix = 5, IR = 0.001619f, PosRel = 10980 },
                        new PeakInfo { N = 6, P = 260324, I = 35, Ix = 6, IR = 0.001069f, PosRel = 11150 },
                    })
            {
                WaveCSV = "copy AF_10x_2013-05-29T11-07-46",
                LensName = "LUCPLFLN20XPH",
                SampleName = "Microplate",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(259375, 0),
            });


            // Keeps the N = 1 and N = 3 peaks of the blocks above but moves N = 2 through N = 6
            // down by 9000. For example, 259374 becomes 250374, so its PosRel drops from 10200 to
            // 1200. I, IR and N do not change, because the intensities are the same.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 249174, I = 32736, Ix = 1, IR = 1,  PosRel = 0 },
                        new PeakInfo { N = 3, P = 249974, I = 1528,  Ix = 2, IR = 0.046676f, PosRel = 800 },
                        new PeakInfo { N = 2, P = 250374, I = 6144,  Ix = 3, IR = 0.187683f, PosRel = 1200 },
                        new PeakInfo { N = 4, P = 251024, I = 71,    Ix = 4, IR = 0.002169f, PosRel = 1850 },
                        new PeakInfo { N = 5, P = 251154, I = 53,    Ix = 5, IR = 0.001619f, PosRel = 1980 },
                        new PeakInfo { N = 6, P = 251324, I = 35,    Ix = 6, IR = 0.001069f, PosRel = 2150 },
                    })
            {
                // AF_GETRESULT_0 moves by the same 9000, from 259375 to 250375, and stays one
                // above the N = 2 entry's P. SampleName is Dish here, and WaveCSV is the earlier
                // text without its leading copy prefix.
                WaveCSV = "AF_10x_2013-05-29T11-07-46",
                LensName = "UPLSApo10x2",
                SampleName = "Dish",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(250375, 0),
            });

    
                 
            // Ten peaks, with the largest I, 31174, at Ix = 3, so IR divides by 31174: 30470 /
            // 31174 ≈ 0.977417 and 2656 / 31174 ≈ 0.085199. PosRel counts from 248835, giving 330
            // for that peak and 260225 − 248835 = 11390 for the last entry. The two entries with I
            // = 89 take N = 7 and 8 in listed order.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 4, P = 248835, I = 2656,  Ix = 1, IR = 0.085199f, PosRel = 0    },
						new PeakInfo { N = 2, P = 249045, I = 30470, Ix = 2, IR = 0.977417f, PosRel = 210  },
						new PeakInfo { N = 1, P = 249165, I = 31174, Ix = 3, IR = 1,        PosRel = 330  },
						new PeakInfo { N = 5, P = 249745, I = 1420,  Ix = 4, IR = 0.045551f, PosRel = 910  },
						new PeakInfo { N = 3, P = 250245, I = 4390,  Ix = 5, IR = 0.140823f, PosRel = 1410 },
						new PeakInfo { N = 9, P = 251415, I = 64,    Ix = 6, IR = 0.002053f, PosRel = 2580 },
						new PeakInfo { N = 7, P = 251555, I = 89,    Ix = 7, IR = 0.002855f, PosRel = 2720 },
						new PeakInfo { N = 8, P = 251685, I = 89,    Ix = 8, IR = 0.002855f, PosRel = 2850 },
						new PeakInfo { N = 6, P = 251825, I = 115,   Ix = 9, IR = 0.003689f, PosRel = 2990 },
						new PeakInfo { N = 10,P = 260225, I = 44,    Ix = 10,IR = 0.001411f, PosRel = 11390 },
						
                    })
            {
                // AF_GETRESULT_0 (250243) is 2 below the P of the N = 3 entry (250245), not near
                // the largest peak at 249165. Pattern is Divide for this block.
                WaveCSV = "AF_10x_割_2013-05-31T14-14-33",
                LensName = "UPLSApo10x2",
                SampleName = "Dish",
                Pattern = EPattern.Divide,
                AF_GETRESULT_0 = new PeakInfo(250243, 0),
            });


         

            // Two peaks: PosRel is 247910 − 246690 = 1220 and IR is 23740 / 32736 ≈ 0.725196.
            // AF_GETRESULT_0, at 247912, is 2 above the second P.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 246690, I = 32736, Ix = 1, IR = 1,        PosRel = 0    },
						new PeakInfo { N = 2, P = 247910, I = 23740, Ix = 2, IR = 0.725196f, PosRel = 1220 },
                    })
            {
                WaveCSV = "AF_10x_水無_2013-05-29T10-56-29",
                LensName = "UPLSApo10x2",
                SampleName = "Dish",
                Pattern = EPattern.MediumNone,
                AF_GETRESULT_0 = new PeakInfo(247912, 0),
            });


            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 249601, I = 5056,  Ix = 1, IR = 1,        PosRel = 0 },
					    new PeakInfo { N = 2, P = 249681, I = 1920,  Ix = 2, IR = 0.379747f, PosRel = 80 },
					    new PeakInfo { N = 3, P = 249731, I = 1440,  Ix = 3, IR = 0.28481f, PosRel = 130 },
                    })
            {
                // Uses Pattern ImmersionNone. A later block repeats this WaveCSV and every value
                // below, and both copies end up in the result.
                WaveCSV = "AF_100x_Oil無_2013-05-29T15-49-15",
                LensName = "UPLSApo100xO",
                SampleName = "Dish",
                Pattern = EPattern.ImmersionNone,
                AF_GETRESULT_0 = new PeakInfo(249605, 0),
            });

           
            // Two peaks share I = 544, so both get IR 544 / 5344 ≈ 0.101796; their N values 2 and
            // 3 follow listed order. AF_GETRESULT_0 (250302) is 17 below the first P.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 250319, I = 5344,  Ix = 1, IR = 1,        PosRel = 0  },
						new PeakInfo { N = 2, P = 250399, I = 544,   Ix = 2, IR = 0.101796f,PosRel = 80 },
						new PeakInfo { N = 3, P = 250429, I = 544,   Ix = 3, IR = 0.101796f,PosRel = 110},
                    })
            {
                WaveCSV = "AF_100x_正常_2013-05-29T15-51-50",
                LensName = "UPLSApo100xO",
                SampleName = "Dish",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(250302, 0),
            });


          
            // The single entry is both the largest and the first, so IR is 1 and PosRel is 0 under
            // both rules. AF_GETRESULT_0 (248362) is 2 below its P.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 248364, I = 32736, Ix = 1, IR = 1,        PosRel = 0 },
                    })
            {
                WaveCSV = "AF_100x_水無_2013-05-29T15-15-49",
                LensName = "UPLSApo100xO",
                SampleName = "Dish",
                Pattern = EPattern.MediumNone,
                AF_GETRESULT_0 = new PeakInfo(248362, 0),
            });


          
            // AF_GETRESULT_0 (250330) equals the P of the Ix = 2 entry. A later block with the
            // same WaveCSV holds only the first and third of these peaks, so the result contains
            // two different peak lists under one WaveCSV text.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 250361, I = 25088, Ix = 1, IR = 1,        PosRel = 0   },
						new PeakInfo { N = 2, P = 250330, I = 17800, Ix = 2, IR = 0.7f,     PosRel = 30  },
						new PeakInfo { N = 3, P = 250481, I = 800,   Ix = 3, IR = 0.031888f,PosRel = 120 },
					                         
							
                    })
            {
                WaveCSV = "AF_100x_割_2013-05-29T15-56-24",
                LensName = "UPLSApo100xO",
                SampleName = "Dish",
                Pattern = EPattern.Divide,
                AF_GETRESULT_0 = new PeakInfo(250330, 0),
            });


          
            // The largest I, 1696, is second in the list, so IR = 1 sits at Ix = 2 and the first
            // entry gets 1024 / 1696 ≈ 0.603774. Ix tracks position, not size. AF_GETRESULT_0
            // (242012) is one below the first P.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 2, P = 242013, I = 1024, Ix = 1, IR = 0.603774f, PosRel = 0   },
						new PeakInfo { N = 1, P = 242123, I = 1696, Ix = 2, IR = 1,        PosRel = 110 },
						
                    })
            {
                WaveCSV = "AF_100x_低SN異常_2013-05-29T15-41-20",
                LensName = "UPLSApo100xO",
                SampleName = "Dish",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(242012, 0),
            });


       
            
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 250000, I = 30000, Ix = 1, IR = 1,        PosRel = 0    },
						new PeakInfo { N = 3, P = 257000, I = 322,   Ix = 2, IR = 0.009836f,PosRel = 7000 },
						new PeakInfo { N = 2, P = 252000, I = 9123,  Ix = 3, IR = 0.278684f,PosRel = 2000 },
                        
                    })
            {
                WaveCSV = "AF_96Well_10x_dummy",
                LensName = "UPLSApo10x2",
                SampleName = "Microplate",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(252000, 9123),
            });


            
            // Same intensities as the block above, but the peaks are spread further apart: PosRel
            // is 254664 − 244828 = 9836 and 255028 − 244828 = 10200. IR uses 32736, so 322 / 32736
            // ≈ 0.009836 and 9123 / 32736 ≈ 0.278684. AF_GETRESULT_0 (254665) is one above the Ix
            // = 2 P.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 244828, I = 32736, Ix = 1, IR = 1,        PosRel = 0    },
						new PeakInfo { N = 3, P = 254664, I = 322,   Ix = 2, IR = 0.009836f,PosRel = 9836 },
						new PeakInfo { N = 2, P = 255028, I = 9123,  Ix = 3, IR = 0.278684f,PosRel = 10200 },
                        
                    })
            {
                // Pattern Noisy; the next block is the only other one that uses this value.
                WaveCSV = "AF_12Well_10x_Noisy",
                LensName = "UPLSApo10x2",
                SampleName = "Microplate",
                Pattern = EPattern.Noisy,
                AF_GETRESULT_0 = new PeakInfo(254665, 0),
            });


            // Ten peaks, with the largest I, 32736, at Ix = 2. IR divides by it: 5600 / 32736 ≈
            // 0.171066 and 3840 / 32736 ≈ 0.117302. PosRel runs from 0 at 229104 to 240504 −
            // 229104 = 11400.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 229104, I = 5600,  Ix = 1,  IR = 0.171066f, PosRel = 0 },
						new PeakInfo { N = 2, P = 229384, I = 32736, Ix = 2,  IR = 1,        PosRel = 280 },
						new PeakInfo { N = 4, P = 230204, I = 640,   Ix = 3,  IR = 0.01955f, PosRel = 1100 },
						new PeakInfo { N = 5, P = 230884, I = 512,   Ix = 4,  IR = 0.01564f, PosRel = 1780 },
						new PeakInfo { N = 7, P = 231404, I = 256,   Ix = 5,  IR = 0.00782f, PosRel = 2300 },
						new PeakInfo { N = 6, P = 231504, I = 288,   Ix = 6,  IR = 0.008798f,PosRel = 2400 },
						new PeakInfo { N = 9, P = 238024, I = 256,   Ix = 7,  IR = 0.00782f, PosRel = 8920 },
						new PeakInfo { N = 8, P = 238264, I = 288,   Ix = 8,  IR = 0.008798f,PosRel = 9160 },
						new PeakInfo { N = 3, P = 238984, I = 3840,  Ix = 9,  IR = 0.117302f,PosRel = 9880 },
						new PeakInfo { N = 10,P = 240504, I = 224,   Ix = 10, IR = 0.006843f,PosRel = 11400 },
                        
                    })
            {
                // AF_GETRESULT_0 (238976) is 8 below the P of the Ix = 9 entry (238984), far from
                // the largest peak at 229384.
                WaveCSV = "AF_12Well_Ph_20x_水なしorNoisy",
                LensName = "LUCPLFLN20XPH",
                SampleName = "Microplate",
                Pattern = EPattern.Noisy,
                AF_GETRESULT_0 = new PeakInfo(238976, 0),
            });


            
            // The second-largest peak has IR 21834 / 32736 ≈ 0.666972 and PosRel 250235 − 249045 =
            // 1190. AF_GETRESULT_0 (250230) lands 5 below that P, and the smaller peaks around it
            // stay under IR 0.021.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 249045, I = 32736, Ix = 1, IR = 1,       PosRel = 0    },
						new PeakInfo { N = 3, P = 249655, I = 672,   Ix = 2, IR = 0.020528f,PosRel = 610  },
						new PeakInfo { N = 4, P = 249885, I = 490,   Ix = 3, IR = 0.014968f,PosRel = 840  },
						new PeakInfo { N = 2, P = 250235, I = 21834, Ix = 4, IR = 0.666972f,PosRel = 1190 },
						new PeakInfo { N = 8, P = 250755, I = 128,   Ix = 5, IR = 0.00391f, PosRel = 1710 },
						new PeakInfo { N = 5, P = 251055, I = 213,   Ix = 6, IR = 0.006507f,PosRel = 2010 },
						new PeakInfo { N = 6, P = 251205, I = 160,   Ix = 7, IR = 0.004888f,PosRel = 2160 },
						new PeakInfo { N = 9, P = 251345, I = 128,   Ix = 8, IR = 0.00391f, PosRel = 2300 },
						new PeakInfo { N = 10,P = 251595, I = 117,   Ix = 9, IR = 0.003574f,PosRel = 2550 },
						new PeakInfo { N = 7, P = 251635, I = 149,   Ix = 10,IR = 0.004552f,PosRel = 2590 },
						 
                    })
            {
                WaveCSV = "AF_20x_2013-05-29T11-08-16",
                LensName = "UPLSApo20x",
                SampleName = "Dish",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(250230, 0),
            });

           
            
            // Two entries both reach I = 32736, so both get IR = 1, yet they take distinct N
            // values, 1 and 2, in listed order. AF_GETRESULT_0 (247651) is one above the second P,
            // 247650.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 246540, I = 32736, Ix = 1, IR = 1       , PosRel = 0    },
						new PeakInfo { N = 2, P = 247650, I = 32736, Ix = 2, IR = 1       , PosRel = 1110 },
						new PeakInfo { N = 3, P = 248010, I = 3189,  Ix = 3, IR = 0.097416f,PosRel = 1470 },
						new PeakInfo { N = 4, P = 248150, I = 1386,  Ix = 4, IR = 0.042339f,PosRel = 1610 },
						new PeakInfo { N = 5, P = 248380, I = 234,   Ix = 5, IR = 0.007148f,PosRel = 1840 },
						new PeakInfo { N = 6, P = 248720, I = 170,   Ix = 6, IR = 0.005193f,PosRel = 2180 },
						new PeakInfo { N = 7, P = 248870, I = 138,   Ix = 7, IR = 0.004216f,PosRel = 2330 },
						 
                    })
            {
                WaveCSV = "AF_20x_水無_2013-05-29T10-55-41",
                LensName = "UPLSApo20x",
                SampleName = "Dish",
                Pattern = EPattern.MediumNone,
                AF_GETRESULT_0 = new PeakInfo(247651, 0),
            });

         
            // The second-largest peak is listed last: 6272 / 32736 ≈ 0.191593 at PosRel 250341 −
            // 249151 = 1190. AF_GETRESULT_0 equals that P exactly.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 249151, I = 32736, Ix = 1, IR = 1,       PosRel = 0      },
						new PeakInfo { N = 3, P = 249811, I = 320,   Ix = 2, IR = 0.009775f,PosRel = 660    },
						new PeakInfo { N = 4, P = 249881, I = 288,   Ix = 3, IR = 0.008798f,PosRel = 730    },
						new PeakInfo { N = 5, P = 250001, I = 160,   Ix = 4, IR = 0.004888f,PosRel = 850    },
						new PeakInfo { N = 6, P = 250081, I = 160,   Ix = 5, IR = 0.004888f,PosRel = 930    },
						new PeakInfo { N = 7, P = 250211, I = 192,   Ix = 6, IR = 0.005865f,PosRel = 1060   },
						new PeakInfo { N = 2, P = 250341, I = 6272,  Ix = 7, IR = 0.191593f,PosRel = 1190   },
                    })
            {
                WaveCSV = "AF_40x_2013-05-29T11-27-29",
                LensName = "UPLSApo40x2",
                SampleName = "Dish",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(250341, 0),
            });

            
            
            // The largest peak is last (Ix = 4, PosRel 248364 − 247264 = 1100), and the first
            // entry is close behind at 31776 / 32736 ≈ 0.970675. AF_GETRESULT_0 (248368) is 4
            // above the last P.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 247264, I = 31776, Ix = 1, IR = 0.970675f,PosRel = 0   },
						new PeakInfo { N = 4, P = 248014, I = 224,   Ix = 2, IR = 0.006843f,PosRel = 750 },
						new PeakInfo { N = 3, P = 248104, I = 192,   Ix = 3, IR = 0.005865f,PosRel = 840 },
						new PeakInfo { N = 2, P = 248364, I = 32736, Ix = 4, IR = 1,        PosRel = 1100},
						
                    })
            {
                WaveCSV = "AF_40x_水無_2013-05-29T11-25-26",
                LensName = "UPLSApo40x2",
                SampleName = "Dish",
                Pattern = EPattern.MediumNone,
                AF_GETRESULT_0 = new PeakInfo(248368, 0),
            });


            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 249150, I = 32256, Ix = 1, IR = 1,       PosRel = 0   },
						new PeakInfo { N = 3, P = 249820, I = 416,   Ix = 2, IR = 0.012897f,PosRel = 670 },
						new PeakInfo { N = 4, P = 249960, I = 288,   Ix = 3, IR = 0.008929f,PosRel = 810 },
						new PeakInfo { N = 5, P = 250170, I = 160,   Ix = 4, IR = 0.00496f, PosRel = 1020},
						new PeakInfo { N = 2, P = 250340, I = 15136, Ix = 5, IR = 0.469246f,PosRel = 1190},
						new PeakInfo { N = 6, P = 250500, I = 128,   Ix = 6, IR = 0.003968f,PosRel = 1350},
                    })
            {
                WaveCSV = "AF_40x_正常_2013-05-31T11-02-01",
                LensName = "UPLSApo40x2",
                SampleName = "Dish",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(250338, 0),
            });


            // 3488 / 11648 ≈ 0.299451 and 128 / 11648 ≈ 0.010989. PosRel 120 and 340 are P −
            // 252617. AF_GETRESULT_0 is 3 below the first P.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 252617, I = 11648, Ix = 1, IR = 1,        PosRel = 0  },
						new PeakInfo { N = 2, P = 252737, I = 3488,  Ix = 2, IR = 0.299451f,PosRel = 120},
						new PeakInfo { N = 3, P = 252957, I = 128,   Ix = 3, IR = 0.010989f,PosRel = 340},
                        
                    })
            {
                WaveCSV = "AF_60x_2013-05-29T11-43-02",
                LensName = "UPLSApo60xO",
                SampleName = "Dish",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(252614, 0),
            });


            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 249714, I = 5632,  Ix = 1, IR = 1,        PosRel = 0   },
						new PeakInfo { N = 2, P = 249864, I = 1248,  Ix = 2, IR = 0.221591f,PosRel = 150 },
						new PeakInfo { N = 3, P = 249964, I = 512,   Ix = 3, IR = 0.090909f,PosRel = 250 },
						new PeakInfo { N = 4, P = 250084, I = 416,   Ix = 4, IR = 0.073864f,PosRel = 370 },
                       
                    })
            {
                WaveCSV = "AF_60x_OIL無2013-05-29T11-09-04",
                LensName = "UPLSApo60xO",
                SampleName = "Dish",
                Pattern = EPattern.ImmersionNone,
                AF_GETRESULT_0 = new PeakInfo(249713, 0),
            });


            // 1632 / 4800 = 0.34 exactly and 800 / 4800 ≈ 0.166667. AF_GETRESULT_0 (247179) is 9
            // below the first P.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 247188, I = 4800,  Ix = 1, IR = 1,       PosRel = 0   },
						new PeakInfo { N = 2, P = 247358, I = 1632,  Ix = 2, IR = 0.34f,   PosRel = 170 },
						new PeakInfo { N = 3, P = 247448, I = 800,   Ix = 3, IR = 0.166667f,PosRel = 260 },
                        
                    })
            {
                WaveCSV = "AF_60x_水無_OIL無_2013-05-29T10-58-01",
                LensName = "UPLSApo60xO",
                SampleName = "Dish",
                Pattern = EPattern.MediumNone,
                AF_GETRESULT_0 = new PeakInfo(247179, 0),
            });


             
            // Repeats the earlier ImmersionNone block value for value, WaveCSV and AF_GETRESULT_0
            // included; the result holds both.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 249601, I = 5056,  Ix = 1, IR = 1,       PosRel = 0   },
						new PeakInfo { N = 2, P = 249681, I = 1920,  Ix = 2, IR = 0.379747f,PosRel = 80  },
						new PeakInfo { N = 3, P = 249731, I = 1440,  Ix = 3, IR = 0.28481f, PosRel = 130 },
                        
                    })
            {
                WaveCSV = "AF_100x_Oil無_2013-05-29T15-49-15",
                LensName = "UPLSApo100xO",
                SampleName = "Dish",
                Pattern = EPattern.ImmersionNone,
                AF_GETRESULT_0 = new PeakInfo(249605, 0),
            });


           

            // The small peaks near 544 and 512 give IR 544 / 25984 ≈ 0.020936 and 512 / 25984 ≈
            // 0.019704. AF_GETRESULT_0 (250296) is 28 below the first P.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 250324, I = 25984, Ix = 1, IR = 1,        PosRel = 0   },
						new PeakInfo { N = 2, P = 250414, I = 544,   Ix = 2, IR = 0.020936f,PosRel = 90  },
						new PeakInfo { N = 4, P = 250444, I = 512,   Ix = 3, IR = 0.019704f,PosRel = 120 },
						new PeakInfo { N = 3, P = 250474, I = 544,   Ix = 4, IR = 0.020936f,PosRel = 150 },
                       
                    })
            {
                WaveCSV = "AF_100x_割_2013-05-29T15-52-15",
                LensName = "UPLSApo100xO",
                SampleName = "Dish",
                Pattern = EPattern.Divide,
                AF_GETRESULT_0 = new PeakInfo(250296, 0),
            });

            
           

            // Holds the first and third peaks of the earlier block with this WaveCSV. With Ix
            // renumbered, the 250481 entry becomes Ix = 2 and keeps IR 800 / 25088 ≈ 0.031888 and
            // PosRel 120. AF_GETRESULT_0 is the same 250330.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 250361, I = 25088, Ix = 1, IR = 1,        PosRel = 0   },
						new PeakInfo { N = 2, P = 250481, I = 800,   Ix = 2, IR = 0.031888f,PosRel = 120 },
						 
                    })
            {
                WaveCSV = "AF_100x_割_2013-05-29T15-56-24",
                LensName = "UPLSApo100xO",
                SampleName = "Dish",
                Pattern = EPattern.Divide,
                AF_GETRESULT_0 = new PeakInfo(250330, 0),
            });


         

            // 800 / 23680 ≈ 0.033784 at PosRel 80. AF_GETRESULT_0 (250522) is 55 below the first
            // P.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 250577, I = 23680, Ix = 1, IR = 1,        PosRel = 0   },
						new PeakInfo { N = 2, P = 250657, I = 800,   Ix = 2, IR = 0.033784f,PosRel = 80  },
                       
                    })
            {
                WaveCSV = "AF_100x_割_2013-05-29T15-59-40",
                LensName = "UPLSApo100xO",
                SampleName = "Dish",
                Pattern = EPattern.Divide,
                AF_GETRESULT_0 = new PeakInfo(250522, 0),
            });

          

            // 928 / 23072 ≈ 0.040222 at PosRel 100. AF_GETRESULT_0 (250569) is 47 below the first
            // P.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 250616, I = 23072, Ix = 1, IR = 1,        PosRel = 0   },
						new PeakInfo { N = 2, P = 250716, I = 928,   Ix = 2, IR = 0.040222f,PosRel = 100 },
                       
                    })
            {
                WaveCSV = "AF_100x_割_2013-05-29T16-01-03",
                LensName = "UPLSApo100xO",
                SampleName = "Dish",
                Pattern = EPattern.Divide,
                AF_GETRESULT_0 = new PeakInfo(250569, 0),
            });


            // Repeats the earlier single-peak MediumNone block with the same WaveCSV; both copies
            // are returned.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 248364, I = 32736, Ix = 1, IR = 1, PosRel = 0 },
                    })
            {
                WaveCSV = "AF_100x_水無_2013-05-29T15-15-49",
                LensName = "UPLSApo100xO",
                SampleName = "Dish",
                Pattern = EPattern.MediumNone,
                AF_GETRESULT_0 = new PeakInfo(248362, 0),
            });


            // Another single peak, so again IR is 1 and PosRel is 0. AF_GETRESULT_0 (247459) is 2
            // below its P.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1,P = 247461, I = 32736, Ix = 1, IR = 1, PosRel = 0 },
                    })
            {
                WaveCSV = "AF_100x_水無_2013-05-29T15-16-26",
                LensName = "UPLSApo100xO",
                SampleName = "Dish",
                Pattern = EPattern.MediumNone,
                AF_GETRESULT_0 = new PeakInfo(247459, 0),
            });


            
            
            // Repeats the earlier Fine block with this WaveCSV, including the pair of entries tied
            // at I = 544.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 250319, I = 5344,  Ix = 1, IR = 1,        PosRel = 0  },
						new PeakInfo { N = 2, P = 250399, I = 544,   Ix = 2, IR = 0.101796f,PosRel = 80 },
						new PeakInfo { N = 3, P = 250429, I = 544,   Ix = 3, IR = 0.101796f,PosRel = 110},
                        
                    })
            {
                WaveCSV = "AF_100x_正常_2013-05-29T15-51-50",
                LensName = "UPLSApo100xO",
                SampleName = "Dish",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(250302, 0),
            });


            // Repeats the earlier block whose largest peak sits at Ix = 2; its values and
            // AF_GETRESULT_0 (242012) match that block.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 2, P = 242013, I = 1024, Ix = 1, IR = 0.603774f,PosRel = 0   },
						new PeakInfo { N = 1, P = 242123, I = 1696, Ix = 2, IR = 1,        PosRel = 110 },
                    })
            {
                WaveCSV = "AF_100x_低SN異常_2013-05-29T15-41-20",
                LensName = "UPLSApo100xO",
                SampleName = "Dish",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(242012, 0),
            });


            // Pattern LowSN, the only block that uses it. IR is 5184 / 32736 ≈ 0.158358 at PosRel
            // 249683 − 248549 = 1134, and AF_GETRESULT_0 equals the first P exactly.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 248549,  I = 32736, Ix = 1, IR = 1,        PosRel = 0    },
						new PeakInfo { N = 2, P = 249683,  I = 5184,  Ix = 2, IR = 0.158358f,PosRel = 1134 },
                        
                    })
            {
                WaveCSV = "AF_2013-04-17T10-13-54_Dish_Silicone_30x_失敗",
                LensName = "UPLSAPO30XS",
                SampleName = "Dish",
                Pattern = EPattern.LowSN,
                AF_GETRESULT_0 = new PeakInfo(248549, 0),
            });


            // The largest peak is second. The first entry gets 22215 / 32736 ≈ 0.678611, the
            // second sits at PosRel 249570 − 247479 = 2091, and AF_GETRESULT_0 matches that second
            // P exactly.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 2, P = 247479, I = 22215, Ix = 1, IR = 0.678611f,PosRel = 0    }, 
						new PeakInfo { N = 1, P = 249570, I = 32736, Ix = 2, IR = 1,        PosRel = 2091 },
						
                    })
            {
                WaveCSV = "AF_2013-04-19T11-26-08_Dish_Silicone_30x_成功上面サチ",
                LensName = "UPLSAPO30XS",
                SampleName = "Dish",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(249570, 0),
            });


            // 5376 / 18353 ≈ 0.292922 for the first entry. The largest is second, at PosRel 1632,
            // and AF_GETRESULT_0 equals its P, 249090.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 2, P = 247458, I = 5376,  Ix = 1, IR = 0.292922f,PosRel = 0    },
						new PeakInfo { N = 1, P = 249090, I = 18353, Ix = 2, IR = 1,        PosRel = 1632 },
						
                    })
            {
                WaveCSV = "AF_2013-04-23T09-28-03_Dish_Silicone_30x_成功",
                LensName = "UPLSAPO30XS",
                SampleName = "Dish",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(249090, 0),
            });


            // Ten peaks, with the largest, 5930, at Ix = 7. IR is 1589 / 5930 ≈ 0.26796, and that
            // peak sits at PosRel 248803 − 247176 = 1627; AF_GETRESULT_0 repeats its P. The
            // entries are in P order here, so PosRel grows down the list.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 2, P = 247176, I = 1589,  Ix = 1,  IR = 0.26796f, PosRel = 0    },
                        new PeakInfo { N = 5, P = 247423, I = 177,   Ix = 2,  IR = 0.029848f,PosRel = 247  },
                        new PeakInfo { N = 10,P = 247670, I = 170,   Ix = 3,  IR = 0.028668f,PosRel = 494  },
                        new PeakInfo { N = 6, P = 248223, I = 160,   Ix = 4,  IR = 0.026981f,PosRel = 1047 },
                        new PeakInfo { N = 7, P = 248453, I = 160,   Ix = 5,  IR = 0.026981f,PosRel = 1277 },
                        new PeakInfo { N = 4, P = 248634, I = 199,   Ix = 6,  IR = 0.033558f,PosRel = 1458 },
                        new PeakInfo { N = 1, P = 248803, I = 5930,  Ix = 7,  IR = 1,        PosRel = 1627 },
                        new PeakInfo { N = 3, P = 249003, I = 184,   Ix = 8,  IR = 0.031029f,PosRel = 1827 },
                        new PeakInfo { N = 9, P = 249254, I = 163,   Ix = 9,  IR = 0.027487f,PosRel = 2078 },
                        new PeakInfo { N = 8, P = 249547, I = 156,   Ix = 10, IR = 0.026307f,PosRel = 2371 },
                    })
            {
                WaveCSV = "AF_2013-04-23T09-32-39_Dish_Silicone_60x_成功",
                LensName = "UPLSAPO60XS",
                SampleName = "Dish",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(248803, 0),
            });


             // Single peak with I = 970. AF_GETRESULT_0 is 250300 for both this block and the
             // next, whose single P values differ by 97 (241552 and 241455).
             wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 241552, I = 970,   Ix = 1, IR = 1, PosRel = 0   },
                    } )
            {
                WaveCSV = "AF_2013-06-07T08-44-46",
                LensName = "UPLSApo10x2",
                SampleName = "Dish",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(250300, 0),
            });



             wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 241455, I = 970,   Ix = 1, IR = 1, PosRel = 0   },
                    } )
            {
                WaveCSV = "AF_2013-06-07T08-44-55",
                LensName = "UPLSApo10x2",
                SampleName = "Dish",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(250300, 0),
            });



              // Pattern MediumShortage, the only block that uses it. IR uses 13797: 2995 / 13797 ≈
              // 0.217076 and 11835 / 13797 ≈ 0.857795, at PosRel 7500 and 8500. AF_GETRESULT_0
              // (235500) is 300 below the Ix = 2 P.
              wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 3, P = 228300, I = 2995,  Ix = 1, IR = 0.217076f, PosRel = 0    },
						new PeakInfo { N = 1, P = 235800, I = 11835, Ix = 2, IR = 0.857795f, PosRel = 7500 },
						new PeakInfo { N = 2, P = 236800, I = 13797, Ix = 3, IR = 1,         PosRel = 8500 },
                    } )
            {
                WaveCSV = "AF_10xDry_自作_培地少ない",
                LensName = "UPlanApo10XPH",
                SampleName = "Microplate",
                Pattern = EPattern.MediumShortage,
                AF_GETRESULT_0 = new PeakInfo(235500, 0),
            });

             // 7295 / 8511 ≈ 0.857126 and 1309 / 8511 ≈ 0.153801. AF_GETRESULT_0 equals the Ix = 2
             // P, 223443, which is the second-largest peak rather than the largest.
             wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 223253, I = 8511,  Ix = 1, IR = 1,       PosRel = 0   },
						new PeakInfo { N = 2, P = 223443, I = 7295,  Ix = 2, IR = 0.857126f,PosRel = 190 },
						new PeakInfo { N = 3, P = 224452, I = 1309,  Ix = 3, IR = 0.153801f,PosRel = 1199},
                    })
            {
                WaveCSV = "AF_6Well_Ph_10x_波形割れ",
                LensName = "UPlanApo10XPH",
                SampleName = "Microplate",
                Pattern = EPattern.Divide,
                AF_GETRESULT_0 = new PeakInfo(223443, 0),
            });


              // The largest peak is second: the first gets 27629 / 32736 ≈ 0.843994 and the third
              // 11771 / 32736 ≈ 0.359574. PosRel of the last entry is 225166 − 223308 = 1858.
              // AF_GETRESULT_0 equals the Ix = 2 P.
              wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 223308, I = 27629, Ix = 1, IR = 0.843994f,PosRel = 0    },
                        new PeakInfo { N = 2, P = 224461, I = 32736, Ix = 2, IR = 1,        PosRel = 1153 },
                        new PeakInfo { N = 3, P = 224676, I = 11771, Ix = 3, IR = 0.359574f,PosRel = 1368 },
                        new PeakInfo { N = 4, P = 225166, I = 1252,  Ix = 4, IR = 0.038245f,PosRel = 1858 },
                    } )
            {
                WaveCSV = "AF_6Well_Ph_20x_水なし",
                LensName = "LUCPLFLN20XPH",
                SampleName = "Microplate",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(224461, 0),
            });


            // Repeats the Dish block built from the shifted Microplate peaks, with AF_GETRESULT_0
            // at 250375 again.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 249174, I = 32736, Ix = 1, IR = 1,      PosRel = 0     },
						new PeakInfo { N = 3, P = 249974, I = 1528,  Ix = 2, IR = 0.046676f,PosRel = 800   },
						new PeakInfo { N = 2, P = 250374, I = 6144,  Ix = 3, IR = 0.187683f,PosRel = 1200  },
						new PeakInfo { N = 4, P = 251024, I = 71,    Ix = 4, IR = 0.002169f,PosRel = 1850  },
						new PeakInfo { N = 5, P = 251154, I = 53,    Ix = 5, IR = 0.001619f,PosRel = 1980  },
						new PeakInfo { N = 6, P = 251324, I = 35,    Ix = 6, IR = 0.001069f,PosRel = 2150  },
						 
                    })
            {
                WaveCSV = "AF_10x_2013-05-29T11-07-46",
                LensName = "UPLSApo10x2",
                SampleName = "Dish",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(250375, 0),
            });

           
            
            
            // Ten peaks measured from 249165; the last gives 260325 − 249165 = 11160. IR divides
            // by 31744, so 4512 / 31744 ≈ 0.142137 and 160 / 31744 ≈ 0.00504. AF_GETRESULT_0
            // (250243) is 2 below the Ix = 2 P.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 249165, I = 31744, Ix = 1, IR = 1,       PosRel = 0    },
						new PeakInfo { N = 2, P = 250245, I = 4512,  Ix = 2, IR = 0.142137f,PosRel = 1080 },
						new PeakInfo { N = 6, P = 251425, I = 160,   Ix = 3, IR = 0.00504f, PosRel = 2260 },
						new PeakInfo { N = 3, P = 251685, I = 224,   Ix = 4, IR = 0.007056f,PosRel = 2520 },
						new PeakInfo { N = 7, P = 254125, I = 160,   Ix = 5, IR = 0.00504f, PosRel = 4960 },
						new PeakInfo { N = 8, P = 254685, I = 128,   Ix = 6, IR = 0.004032f,PosRel = 5520 },
						new PeakInfo { N = 5, P = 255045, I = 224,   Ix = 7, IR = 0.007056f,PosRel = 5880 },
						new PeakInfo { N = 4, P = 255305, I = 192,   Ix = 8, IR = 0.006048f,PosRel = 6140 },
						new PeakInfo { N = 9, P = 256045, I = 128,   Ix = 9, IR = 0.004032f,PosRel = 6880 },
						new PeakInfo { N = 10,P = 260325, I = 96,    Ix = 10,IR = 0.003024f,PosRel = 11160},
                    })
            {
                WaveCSV = "AF_10x_割_2013-05-31T14-13-26",
                LensName = "UPLSApo10x2",
                SampleName = "Dish",
                Pattern = EPattern.Divide,
                AF_GETRESULT_0 = new PeakInfo(250243, 0),
            });





            // Repeats the earlier ten-peak Divide block with the same WaveCSV; its tied I = 89
            // entries and AF_GETRESULT_0 250243 are unchanged.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 4, P = 248835, I = 2656,  Ix = 1,  IR = 0.085199f, PosRel = 0     },
						new PeakInfo { N = 2, P = 249045, I = 30470, Ix = 2,  IR = 0.977417f, PosRel = 210   },
						new PeakInfo { N = 1, P = 249165, I = 31174, Ix = 3,  IR = 1,         PosRel = 330   },
						new PeakInfo { N = 5, P = 249745, I = 1420,  Ix = 4,  IR = 0.045551f, PosRel = 910   },
						new PeakInfo { N = 3, P = 250245, I = 4390,  Ix = 5,  IR = 0.140823f, PosRel = 1410  },
						new PeakInfo { N = 9, P = 251415, I = 64,    Ix = 6,  IR = 0.002053f, PosRel = 2580  },
						new PeakInfo { N = 7, P = 251555, I = 89,    Ix = 7,  IR = 0.002855f, PosRel = 2720  },
						new PeakInfo { N = 8, P = 251685, I = 89,    Ix = 8,  IR = 0.002855f, PosRel = 2850  },
						new PeakInfo { N = 6, P = 251825, I = 115,   Ix = 9,  IR = 0.003689f, PosRel = 2990  },
						new PeakInfo { N = 10,P = 260225, I = 44,    Ix = 10, IR = 0.001411f, PosRel = 11390 },
                       
                    })
            {
                WaveCSV = "AF_10x_割_2013-05-31T14-14-33",
                LensName = "UPLSApo10x2",
                SampleName = "Dish",
                Pattern = EPattern.Divide,
                AF_GETRESULT_0 = new PeakInfo(250243, 0),
            });
          
          
            
            // Repeats the earlier two-peak MediumNone block; both copies end up in the result.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 246690, I = 32736, Ix = 1, IR = 1,        PosRel = 0   },
						new PeakInfo { N = 2, P = 247910, I = 23740, Ix = 2, IR = 0.725196f,PosRel = 1220},
						
                    })
            {
                WaveCSV = "AF_10x_水無_2013-05-29T10-56-29",
                LensName = "UPLSApo10x2",
                SampleName = "Dish",
                Pattern = EPattern.MediumNone,
                AF_GETRESULT_0 = new PeakInfo(247912, 0),
            });


          
            // 743 / 32736 ≈ 0.022697. The trailing peaks all fall between 334 and 387, and the
            // last is at PosRel 252476 − 250336 = 2140. AF_GETRESULT_0 (250339) is 3 above the
            // first P.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 250336, I = 32736, Ix = 1, IR = 1,        PosRel = 0   },
						new PeakInfo { N = 2, P = 251306, I = 743,   Ix = 2, IR = 0.022697f,PosRel = 970 },
						new PeakInfo { N = 5, P = 251816, I = 362,   Ix = 3, IR = 0.011058f,PosRel = 1480},
						new PeakInfo { N = 3, P = 251966, I = 387,   Ix = 4, IR = 0.011822f,PosRel = 1630},
						new PeakInfo { N = 4, P = 252076, I = 366,   Ix = 5, IR = 0.01118f, PosRel = 1740},
						new PeakInfo { N = 6, P = 252146, I = 348,   Ix = 6, IR = 0.010631f,PosRel = 1810},
						new PeakInfo { N = 7, P = 252216, I = 344,   Ix = 7, IR = 0.010508f,PosRel = 1880},
						new PeakInfo { N = 8, P = 252326, I = 344,   Ix = 8, IR = 0.010508f,PosRel = 1990},
						new PeakInfo { N = 9, P = 252476, I = 334,   Ix = 9, IR = 0.010203f,PosRel = 2140},
						 
                    })
            {
                WaveCSV = "AF_10xDry_Dish_2013-06-10T17-36-15",
                LensName = "UPLSApo10x2",
                SampleName = "Dish",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(250339, 0),
            });

         
            
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 247381, I = 19000, Ix = 1, IR = 1,        PosRel = 0   },
						new PeakInfo { N = 3, P = 248351, I = 618,   Ix = 2, IR = 0.032526f,PosRel = 970 },
						new PeakInfo { N = 5, P = 248601, I = 362,   Ix = 3, IR = 0.019053f,PosRel = 1220},
						new PeakInfo { N = 6, P = 248751, I = 348,   Ix = 4, IR = 0.018316f,PosRel = 1370},
						new PeakInfo { N = 7, P = 249001, I = 327,   Ix = 5, IR = 0.017211f,PosRel = 1620},
						new PeakInfo { N = 4, P = 249151, I = 398,   Ix = 6, IR = 0.020947f,PosRel = 1770},
						new PeakInfo { N = 2, P = 249551, I = 4949,  Ix = 7, IR = 0.260474f,PosRel = 2170},
                        
                    })
            {
                WaveCSV = "AF_10xDry_Dish_2013-06-10T17-38-33",
                LensName = "UPLSApo10x2",
                SampleName = "Dish",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(247378, 0),
            });



            // 4780 / 32736 ≈ 0.146017 at PosRel 250050 − 248865 = 1185. AF_GETRESULT_0 (248864) is
            // one below the first P.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 248865, I = 32736, Ix = 1, IR = 1,        PosRel = 0   },
						new PeakInfo { N = 3, P = 249470, I = 448,   Ix = 2, IR = 0.013685f,PosRel = 605 },
						new PeakInfo { N = 4, P = 249655, I = 396,   Ix = 3, IR = 0.012097f,PosRel = 790 },
						new PeakInfo { N = 5, P = 249825, I = 390,   Ix = 4, IR = 0.011913f,PosRel = 960 },
						new PeakInfo { N = 2, P = 250050, I = 4780,  Ix = 5, IR = 0.146017f,PosRel = 1185},
						new PeakInfo { N = 6, P = 250520, I = 288,   Ix = 6, IR = 0.008798f,PosRel = 1655},
						new PeakInfo { N = 7, P = 250875, I = 236,   Ix = 7, IR = 0.007209f,PosRel = 2010},
						 
                    })
            {
                WaveCSV = "AF_20xDry_Dish_2013-06-10T16-37-27",
                LensName = "UPLSApo20x",
                SampleName = "Dish",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(248864, 0),
            });


            // 18163 / 32736 ≈ 0.554833 at PosRel 1195. AF_GETRESULT_0 (248780) is one above the
            // first P.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 248779, I = 32736, Ix = 1, IR = 1,        PosRel = 0   },
						new PeakInfo { N = 3, P = 249684, I = 428,   Ix = 2, IR = 0.013074f,PosRel = 905 },
						new PeakInfo { N = 2, P = 249974, I = 18163, Ix = 3, IR = 0.554833f,PosRel = 1195},
						
                    })
            {
                WaveCSV = "AF_20xDry_Dish_正常_2013-06-10T16-24-40",
                LensName = "UPLSApo20x",
                SampleName = "Dish",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(248780, 0),
            });      
          
            
            // The largest I, 16387, is second, only 13 past the first (250058 − 250045), and the
            // first entry gets 15729 / 16387 ≈ 0.959846. AF_GETRESULT_0 matches the first P,
            // 250045, not the largest peak.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 2, P = 250045, I = 15729, Ix = 1, IR = 0.959846f,PosRel = 0   },
						new PeakInfo { N = 1, P = 250058, I = 16387, Ix = 2, IR = 1,        PosRel = 13  },
						new PeakInfo { N = 8, P = 250120, I = 501,   Ix = 3, IR = 0.030573f,PosRel = 75  },
						new PeakInfo { N = 9, P = 250134, I = 501,   Ix = 4, IR = 0.030573f,PosRel = 89  },
						new PeakInfo { N = 5, P = 250155, I = 519,   Ix = 5, IR = 0.031671f,PosRel = 110 },
						new PeakInfo { N = 7, P = 250169, I = 504,   Ix = 6, IR = 0.030756f,PosRel = 124 },
						new PeakInfo { N = 4, P = 250186, I = 522,   Ix = 7, IR = 0.031855f,PosRel = 141 },
						new PeakInfo { N = 6, P = 250203, I = 519,   Ix = 8, IR = 0.031671f,PosRel = 158 },
						new PeakInfo { N = 3, P = 250220, I = 544,   Ix = 9, IR = 0.033197f,PosRel = 175 },
						 
                    })
            {
                WaveCSV = "AF_100xOil_Dish_2013-06-10T16-35-26",
                LensName = "UPLSApo100xO",
                SampleName = "Dish",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(250045, 0),
            });

           
         

            // 490 / 21319 ≈ 0.022984, and the five small peaks stay between 490 and 508.
            // AF_GETRESULT_0 equals the first P.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 250407, I = 21319, Ix = 1, IR = 1,        PosRel = 0   },
						new PeakInfo { N = 6, P = 250477, I = 490,   Ix = 2, IR = 0.022984f,PosRel = 70  },
						new PeakInfo { N = 3, P = 250497, I = 504,   Ix = 3, IR = 0.023641f,PosRel = 90  },
						new PeakInfo { N = 4, P = 250522, I = 497,   Ix = 4, IR = 0.023313f,PosRel = 115 },
						new PeakInfo { N = 2, P = 250545, I = 508,   Ix = 5, IR = 0.023829f,PosRel = 138 },
						new PeakInfo { N = 5, P = 250571, I = 494,   Ix = 6, IR = 0.023172f,PosRel = 164 },
                        
                    })
            {
                WaveCSV = "AF_100xOil_Dish_2013-06-10T16-40-22",
                LensName = "UPLSApo100xO",
                SampleName = "Dish",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(250407, 0),
            });


          
            // 13710 / 19772 ≈ 0.693405 at PosRel 26. AF_GETRESULT_0 equals the first P.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1,P = 250354, I = 19772, Ix = 1, IR = 1,        PosRel = 0   },
						new PeakInfo { N = 2,P = 250380, I = 13710, Ix = 2, IR = 0.693405f,PosRel = 26  },
						new PeakInfo { N = 3,P = 250432, I = 746,   Ix = 3, IR = 0.03773f, PosRel = 78  },
						new PeakInfo { N = 5,P = 250457, I = 508,   Ix = 4, IR = 0.025693f,PosRel = 103 },
						new PeakInfo { N = 4,P = 250476, I = 519,   Ix = 5, IR = 0.026249f,PosRel = 122 },
						new PeakInfo { N = 7,P = 250492, I = 494,   Ix = 6, IR = 0.024985f,PosRel = 138 },
						new PeakInfo { N = 6,P = 250515, I = 508,   Ix = 7, IR = 0.025693f,PosRel = 161 },
                       
                    })
            {
                WaveCSV = "AF_100xOil_Dish_2013-06-10T16-44-11",
                LensName = "UPLSApo100xO",
                SampleName = "Dish",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(250354, 0),
            });


          
            
            // Four close peaks: 1927 / 5578 ≈ 0.345464, 1059 / 5578 ≈ 0.189853 and 1237 / 5578 ≈
            // 0.221764. N gives 1237 rank 3 and 1059 rank 4 even though 1059 is listed first,
            // because N follows I. AF_GETRESULT_0 equals the first P.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 249299, I = 5578,  Ix = 1, IR = 1,        PosRel = 0   },
						new PeakInfo { N = 2, P = 249359, I = 1927,  Ix = 2, IR = 0.345464f,PosRel = 60  },
						new PeakInfo { N = 4, P = 249398, I = 1059,  Ix = 3, IR = 0.189853f,PosRel = 99  },
						new PeakInfo { N = 3, P = 249421, I = 1237,  Ix = 4, IR = 0.221764f,PosRel = 122 },
                       
                    })
            {
                WaveCSV = "AF_100xOil_Dish_OIL無し_2013-06-10T16-26-37",
                LensName = "UPLSApo100xO",
                SampleName = "Dish",
                Pattern = EPattern.ImmersionNone,
                AF_GETRESULT_0 = new PeakInfo(249299, 0),
            });


            // Intensities fall as P rises: 2620 / 5308 ≈ 0.493595, 1738 / 5308 ≈ 0.32743 and 1237
            // / 5308 ≈ 0.233045, at PosRel 65, 105 and 136, so N and Ix agree.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 249252, I = 5308,  Ix = 1, IR = 1,        PosRel = 0   },
						new PeakInfo { N = 2, P = 249317, I = 2620,  Ix = 2, IR = 0.493595f,PosRel = 65  },
						new PeakInfo { N = 3, P = 249357, I = 1738,  Ix = 3, IR = 0.32743f, PosRel = 105 },
						new PeakInfo { N = 4, P = 249388, I = 1237,  Ix = 4, IR = 0.233045f,PosRel = 136 },
                      
                    })
            {
                WaveCSV = "AF_100xOil_Dish_OIL無し_2013-06-10T16-26-54",
                LensName = "UPLSApo100xO",
                SampleName = "Dish",
                Pattern = EPattern.ImmersionNone,
                AF_GETRESULT_0 = new PeakInfo(249252, 0),
            });

            
            // Three near-equal peaks lie within 12 of each other (249985, 249991, 249997). The
            // third is largest, giving 20380 / 20696 ≈ 0.984731 and 20007 / 20696 ≈ 0.966709.
            // AF_GETRESULT_0 equals the first P.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 2, P = 249985, I = 20380, Ix = 1, IR = 0.984731f,PosRel = 0   },
						new PeakInfo { N = 3, P = 249991, I = 20007, Ix = 2, IR = 0.966709f,PosRel = 6   },
						new PeakInfo { N = 1, P = 249997, I = 20696, Ix = 3, IR = 1,        PosRel = 12  },
						new PeakInfo { N = 8, P = 250062, I = 504,   Ix = 4, IR = 0.024353f,PosRel = 77  },
						new PeakInfo { N = 5, P = 250075, I = 526,   Ix = 5, IR = 0.025416f,PosRel = 90  },
						new PeakInfo { N = 7, P = 250095, I = 512,   Ix = 6, IR = 0.024739f,PosRel = 110 },
						new PeakInfo { N = 9, P = 250112, I = 476,   Ix = 7, IR = 0.023f,   PosRel = 127 },
						new PeakInfo { N = 6, P = 250140, I = 515,   Ix = 8, IR = 0.024884f,PosRel = 155 },
						new PeakInfo { N = 4, P = 250151, I = 529,   Ix = 9, IR = 0.02556f, PosRel = 166 },
                       
                    })
            {
                WaveCSV = "AF_100xOil_Dish_正常_2013-06-10T16-30-44",
                LensName = "UPLSApo100xO",
                SampleName = "Dish",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(249985, 0),
            });

         
            // 558 / 19196 ≈ 0.029069 at PosRel 75. AF_GETRESULT_0 equals the first P.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 250084, I = 19196, Ix = 1, IR = 1,        PosRel = 0   },
						new PeakInfo { N = 2, P = 250159, I = 558,   Ix = 2, IR = 0.029069f,PosRel = 75  },
						new PeakInfo { N = 3, P = 250179, I = 515,   Ix = 3, IR = 0.026829f,PosRel = 95  },
						new PeakInfo { N = 6, P = 250196, I = 490,   Ix = 4, IR = 0.025526f,PosRel = 112 },
						new PeakInfo { N = 4, P = 250211, I = 508,   Ix = 5, IR = 0.026464f,PosRel = 127 },
						new PeakInfo { N = 5, P = 250232, I = 508,   Ix = 6, IR = 0.026464f,PosRel = 148 },
                       
                    })
            {
                WaveCSV = "AF_100xOil_Dish_正常_2013-06-10T16-31-13",
                LensName = "UPLSApo100xO",
                SampleName = "Dish",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(250084, 0),
            });


             // Single peak whose P AF_GETRESULT_0 repeats exactly, as in many of the blocks that
             // follow.
             wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 250168, I = 32736, Ix = 1, IR = 1, PosRel = 0   },
                    })
            {
                WaveCSV = "AF_60xOil_Dish_2013-06-12T15-56-44",
                LensName = "UPLSApo60xO",
                SampleName = "Dish",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(250168, 0),
            });


            // 163 / 8753 ≈ 0.018622 at PosRel 83.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1,P = 252184, I = 8753, Ix = 1, IR = 1,        PosRel = 0   },
						new PeakInfo { N = 2,P = 252267, I = 163,  Ix = 2, IR = 0.018622f,PosRel = 83  },
                        
                    })
            {
                WaveCSV = "AF_60xOil_Dish_2013-06-12T15-59-04",
                LensName = "UPLSApo60xO",
                SampleName = "Dish",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(252184, 0),
            });


            // Single peak with I 7907; AF_GETRESULT_0 equals its P.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 252270, I = 7907, Ix = 1, IR = 1, PosRel = 0   },
                    })
            {
                WaveCSV = "AF_60xOil_Dish_2013-06-12T16-00-50",
                LensName = "UPLSApo60xO",
                SampleName = "Dish",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(252270, 0),
            });

            

            // 302 / 32736 ≈ 0.009225 at PosRel 236.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 252453,  I = 32736, Ix = 1, IR = 1,         PosRel = 0   },
						new PeakInfo { N = 2, P = 252689,  I = 302,   Ix = 2, IR = 0.009225f, PosRel = 236 },
                        
                    })
            {
                WaveCSV = "AF_60xOil_Dish_2013-06-12T16-01-23",
                LensName = "UPLSApo60xO",
                SampleName = "Dish",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(252453, 0),
            });

            
            // 721 / 32736 ≈ 0.022025 and 362 / 32736 ≈ 0.011058, at PosRel 136 and 197.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1,P = 252460, I = 32736, Ix = 1, IR = 1,        PosRel = 0   },
						new PeakInfo { N = 2,P = 252596, I = 721,   Ix = 2, IR = 0.022025f,PosRel = 136 },
						new PeakInfo { N = 3,P = 252657, I = 362,   Ix = 3, IR = 0.011058f,PosRel = 197 },
						 
                    })
            {
                WaveCSV = "AF_60xOil_Dish_2013-06-12T16-01-56",
                LensName = "UPLSApo60xO",
                SampleName = "Dish",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(252460, 0),
            });

         
                    
            // 323 / 6435 ≈ 0.050194 at PosRel 121.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 252791, I = 6435, Ix = 1, IR = 1,        PosRel = 0   },
						new PeakInfo { N = 2, P = 252912, I = 323,  Ix = 2, IR = 0.050194f,PosRel = 121 },
                       
                    })
            {
                WaveCSV = "AF_60xOil_Dish_2013-06-12T16-02-44",
                LensName = "UPLSApo60xO",
                SampleName = "Dish",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(252791, 0),
            });


                    
            // 152 / 5735 ≈ 0.026504 and 142 / 5735 ≈ 0.02476, at PosRel 177 and 375.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 253052, I = 5735, Ix = 1, IR = 1,        PosRel = 0   },
						new PeakInfo { N = 2, P = 253229, I = 152,  Ix = 2, IR = 0.026504f,PosRel = 177 },
						new PeakInfo { N = 3, P = 253427, I = 142,  Ix = 3, IR = 0.02476f, PosRel = 375 },
                        
                    })
            {
                WaveCSV = "AF_60xOil_Dish_2013-06-12T16-03-54",
                LensName = "UPLSApo60xO",
                SampleName = "Dish",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(253052, 0),
            });

         
                    
            // 1127 / 6752 ≈ 0.166914 and 657 / 6752 ≈ 0.097305, at PosRel 61 and 91.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 252756, I = 6752, Ix = 1, IR = 1,        PosRel = 0   },
						new PeakInfo { N = 2, P = 252817, I = 1127, Ix = 2, IR = 0.166914f,PosRel = 61  },
						new PeakInfo { N = 3, P = 252847, I = 657,  Ix = 3, IR = 0.097305f,PosRel = 91  },
                      
                    })
            {
                WaveCSV = "AF_60xOil_Dish_2013-06-12T16-05-22",
                LensName = "UPLSApo60xO",
                SampleName = "Dish",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(252756, 0),
            });


        
            // Single peak with I 32323; IR is still 1 because it is the largest in its own array.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1,P = 250108, I = 32323, Ix = 1, IR = 1, PosRel = 0   },
                    })
            {
                WaveCSV = "AF_60xOil_Dish_2013-06-12T16-15-35",
                LensName = "UPLSApo60xO",
                SampleName = "Dish",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(250108, 0),
            });

            
            
            // 5006 / 12053 ≈ 0.415332 at PosRel 60.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 246134, I = 12053, Ix = 1, IR = 1,        PosRel = 0   },
						new PeakInfo { N = 2, P = 246194, I = 5006,  Ix = 2, IR = 0.415332f,PosRel = 60  },
                        
                    })
            {
                WaveCSV = "AF_60xOil_Dish_2013-06-12T16-17-46",
                LensName = "UPLSApo60xO",
                SampleName = "Dish",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(246134, 0),
            });


          
            
            // 4967 / 12554 ≈ 0.395651 at PosRel 49.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 247292, I = 12554, Ix = 1, IR = 1,        PosRel = 0   },
						new PeakInfo { N = 2, P = 247341, I = 4967,  Ix = 2, IR = 0.395651f,PosRel = 49  },
                       
                    })
            {
                WaveCSV = "AF_60xOil_Dish_2013-06-12T16-20-16",
                LensName = "UPLSApo60xO",
                SampleName = "Dish",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(247292, 0),
            });

           

            // 504 / 32736 ≈ 0.015396 at PosRel 216.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 250574, I = 32736, Ix = 1, IR = 1,        PosRel = 0   },
						new PeakInfo { N = 2, P = 250790, I = 504,   Ix = 2, IR = 0.015396f,PosRel = 216 },
						
                    })
            {
                WaveCSV = "AF_60xOil_Dish_2013-06-12T16-21-48",
                LensName = "UPLSApo60xO",
                SampleName = "Dish",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(250574, 0),
            });

         

            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 250267, I = 32736, Ix = 1, IR = 1, PosRel = 0   },
                    })
            {
                WaveCSV = "AF_60xOil_Dish_2013-06-12T16-22-55",
                LensName = "UPLSApo60xO",
                SampleName = "Dish",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(250267, 0),
            });

            
            // The third entry is larger than the second (192 against 152), so it takes N = 2: IR
            // 192 / 20935 ≈ 0.009171 against 152 / 20935 ≈ 0.007261.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 250491, I = 20935, Ix = 1, IR = 1,        PosRel = 0   },
						new PeakInfo { N = 3, P = 250695, I = 152,   Ix = 2, IR = 0.007261f,PosRel = 204 },
						new PeakInfo { N = 2, P = 250921, I = 192,   Ix = 3, IR = 0.009171f,PosRel = 430 },
                       
                    })
            {
                WaveCSV = "AF_60xOil_Dish_2013-06-12T16-26-04",
                LensName = "UPLSApo60xO",
                SampleName = "Dish",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(250491, 0),
            });

           
                      
            // 184 / 5425 ≈ 0.033917 at PosRel 223.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 250357, I = 5425,  Ix = 1, IR = 1,        PosRel = 0   },
						new PeakInfo { N = 2, P = 250580, I = 184,   Ix = 2, IR = 0.033917f,PosRel = 223 },
						
                    })
            {
                WaveCSV = "AF_60xOil_Dish_2013-06-12T16-26-54",
                LensName = "UPLSApo60xO",
                SampleName = "Dish",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(250357, 0),
            });

        
            // The largest I, 1269, is second, and IR divides by it: 977 / 1269 ≈ 0.769898 and 149
            // / 1269 ≈ 0.117415. AF_GETRESULT_0 equals that second P, 248627.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 248547, I = 977,   Ix = 1, IR = 0.769898f,PosRel = 0   },
						new PeakInfo { N = 2, P = 248627, I = 1269,  Ix = 2, IR = 1,        PosRel = 80  },
						new PeakInfo { N = 4, P = 248724, I = 149,   Ix = 3, IR = 0.117415f,PosRel = 177 },
						new PeakInfo { N = 3, P = 248882, I = 174,   Ix = 4, IR = 0.137116f,PosRel = 335 },
                       
                    })
            {
                WaveCSV = "AF_60xOil_Dish_2013-06-12T16-27-32",
                LensName = "UPLSApo60xO",
                SampleName = "Dish",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(248627, 0),
            });


         

            // Both small peaks have I = 142, so they share IR 142 / 19676 ≈ 0.007217.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 250061, I = 19676, Ix = 1, IR = 1,        PosRel = 0   },
						new PeakInfo { N = 3, P = 250423, I = 142,   Ix = 2, IR = 0.007217f,PosRel = 362 },
						new PeakInfo { N = 2, P = 250479, I = 142,   Ix = 3, IR = 0.007217f,PosRel = 418 },
                       
                    })
            {
                WaveCSV = "AF_60xOil_Dish_2013-06-12T16-27-39",
                LensName = "UPLSApo60xO",
                SampleName = "Dish",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(250061, 0),
            });

         

            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 250012, I = 19669, Ix = 1, IR = 1, PosRel = 0   },
                    })
            {
                WaveCSV = "AF_60xOil_Dish_2013-06-12T16-29-01",
                LensName = "UPLSApo60xO",
                SampleName = "Dish",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(250012, 0),
            });


         

            // 184 / 19704 ≈ 0.009338. The later entries with I 156 and 163 take N 4 and 3 by size,
            // not by position.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 250027, I = 19704, Ix = 1, IR = 1,        PosRel = 0   },
						new PeakInfo { N = 2, P = 250206, I = 184,   Ix = 2, IR = 0.009338f,PosRel = 179 },
						new PeakInfo { N = 4, P = 250354, I = 156,   Ix = 3, IR = 0.007917f,PosRel = 327 },
						new PeakInfo { N = 3, P = 250387, I = 163,   Ix = 4, IR = 0.008272f,PosRel = 360 },
                       
                    })
            {
                WaveCSV = "AF_60xOil_Dish_2013-06-12T16-29-08",
                LensName = "UPLSApo60xO",
                SampleName = "Dish",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(250027, 0),
            });

            

            // 167 / 20238 ≈ 0.008252 at PosRel 162.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 249989, I = 20238, Ix = 1, IR = 1,        PosRel = 0   },
						new PeakInfo { N = 2, P = 250151, I = 167,   Ix = 2, IR = 0.008252f,PosRel = 162 },
                       
                    })
            {
                WaveCSV = "AF_60xOil_Dish_2013-06-12T16-30-24",
                LensName = "UPLSApo60xO",
                SampleName = "Dish",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(249989, 0),
            });

         
                        
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 250003, I = 19705, Ix = 1, IR = 1,        PosRel = 0   },
						new PeakInfo { N = 2, P = 250215, I = 166,   Ix = 2, IR = 0.008424f,PosRel = 212 },
						new PeakInfo { N = 4, P = 250277, I = 153,   Ix = 3, IR = 0.007765f,PosRel = 274 },
						new PeakInfo { N = 3, P = 250409, I = 140,   Ix = 4, IR = 0.007105f,PosRel = 406 },
                       
                    })
            {
                // AF_GETRESULT_0 (250004) is one above the first P (250003).
                WaveCSV = "AF_60xOil_Dish_2013-06-12T16-31-52",
                LensName = "UPLSApo60xO",
                SampleName = "Dish",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(250004, 0),
            });


       
            // 140 / 20275 ≈ 0.006905 and 134 / 20275 ≈ 0.006609. AF_GETRESULT_0 (249999) is one
            // above the first P.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 249998, I = 20275, Ix = 1, IR = 1,        PosRel = 0   },
						new PeakInfo { N = 2, P = 250238, I = 140,   Ix = 2, IR = 0.006905f,PosRel = 240 },
						new PeakInfo { N = 3, P = 250362, I = 134,   Ix = 3, IR = 0.006609f,PosRel = 364 },
						 
                    })
            {
                WaveCSV = "AF_60xOil_Dish_2013-06-12T16-31-58",
                LensName = "UPLSApo60xO",
                SampleName = "Dish",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(249999, 0),
            });



                     
            // 134 / 22745 ≈ 0.005891 and 179 / 22745 ≈ 0.00787; the later, larger one takes N = 2.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 252954, I = 22745, Ix = 1, IR = 1,        PosRel = 0   },
						new PeakInfo { N = 3, P = 253262, I = 134,   Ix = 2, IR = 0.005891f,PosRel = 308 },
						new PeakInfo { N = 2, P = 253362, I = 179,   Ix = 3, IR = 0.00787f, PosRel = 408 },
						 
                    })
            {
                WaveCSV = "AF_60xOil_Dish_2013-06-12T16-36-05",
                LensName = "UPLSApo60xO",
                SampleName = "Dish",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(252954, 0),
            });


       
            // 156 / 32736 ≈ 0.004765 at PosRel 228.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 248333, I = 32736, Ix = 1, IR = 1,        PosRel = 0   },
						new PeakInfo { N = 2, P = 248561, I = 156,   Ix = 2, IR = 0.004765f,PosRel = 228 },
						
                    })
            {
                WaveCSV = "AF_60xOil_Dish_2013-06-12T16-38-08",
                LensName = "UPLSApo60xO",
                SampleName = "Dish",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(248333, 0),
            });


                   
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 250764, I = 22090, Ix = 1, IR = 1, PosRel = 0   },
                    })
            {
                WaveCSV = "AF_60xOil_Dish_2013-06-12T16-39-40",
                LensName = "UPLSApo60xO",
                SampleName = "Dish",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(250764, 0),
            });


      
            
            // 152 / 20821 ≈ 0.0073 and 170 / 20821 ≈ 0.008165.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1,P = 250514, I = 20821, Ix = 1, IR = 1,        PosRel = 0   },
						new PeakInfo { N = 2,P = 250635, I = 152,   Ix = 2, IR = 0.0073f,  PosRel = 121 },
						new PeakInfo { N = 3,P = 250893, I = 170,   Ix = 3, IR = 0.008165f,PosRel = 379 },
						 
                    })
            {
                WaveCSV = "AF_60xOil_Dish_2013-06-12T16-43-58",
                LensName = "UPLSApo60xO",
                SampleName = "Dish",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(250514, 0),
            });


            // 152 / 6716 ≈ 0.022633 at PosRel 361.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 252673, I = 6716, Ix = 1, IR = 1,        PosRel = 0   },
						new PeakInfo { N = 2, P = 253034, I = 152,  Ix = 2, IR = 0.022633f,PosRel = 361 },
						
                    })
            {
                WaveCSV = "AF_60xOil_Dish_2013-06-12T17-39-09",
                LensName = "UPLSApo60xO",
                SampleName = "Dish",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(252673, 0),
            });


          
            
            // This block and the next hold the same single peak and AF_GETRESULT_0, and differ
            // only in WaveCSV.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 258003, I = 21784, Ix = 1, IR = 1, PosRel = 0   },
                    })
            {
                WaveCSV = "AF_60xOil_Dish_2013-06-12T17-47-09",
                LensName = "UPLSApo60xO",
                SampleName = "Dish",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(258003, 0),
            });


            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 258003, I = 21784, Ix = 1, IR = 1, PosRel = 0   },
                    })
            {
                WaveCSV = "AF_60xOil_Dish_2013-06-12T17-47-40",
                LensName = "UPLSApo60xO",
                SampleName = "Dish",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(258003, 0),
            });



           
            // 149 / 23363 ≈ 0.006378 and 152 / 23363 ≈ 0.006506.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1,P = 250383, I = 23363, Ix = 1, IR = 1,        PosRel = 0   },
						new PeakInfo { N = 2,P = 250576, I = 149,   Ix = 2, IR = 0.006378f,PosRel = 193 },
						new PeakInfo { N = 3,P = 250764, I = 152,   Ix = 3, IR = 0.006506f,PosRel = 381 },
                        
                    })
            {
                WaveCSV = "AF_60xOil_Dish_2013-06-12T17-50-59",
                LensName = "UPLSApo60xO",
                SampleName = "Dish",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(250383, 0),
            });


           
            // Both entries with I = 156 get IR 156 / 19249 ≈ 0.008104; PosRel reaches 452 at the
            // last entry.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 250049, I = 19249, Ix = 1, IR = 1,        PosRel = 0   },
						new PeakInfo { N = 3, P = 250302, I = 156,   Ix = 2, IR = 0.008104f,PosRel = 253 },
						new PeakInfo { N = 4, P = 250350, I = 149,   Ix = 3, IR = 0.007741f,PosRel = 301 },
						new PeakInfo { N = 2, P = 250399, I = 156,   Ix = 4, IR = 0.008104f,PosRel = 350 },
						new PeakInfo { N = 5, P = 250501, I = 138,   Ix = 5, IR = 0.007169f,PosRel = 452 },
                       
                    })
            {
                WaveCSV = "AF_60xOil_Dish_2013-06-12T17-57-46",
                LensName = "UPLSApo60xO",
                SampleName = "Dish",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(250049, 0),
            });


       
            // Small peaks: 156 / 789 ≈ 0.197719. AF_GETRESULT_0 (258881) equals the second P, not
            // the larger first one.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1,  P = 258497, I = 789, Ix = 1, IR = 1,        PosRel = 0   },
						new PeakInfo { N = 2,  P = 258881, I = 156, Ix = 2, IR = 0.197719f,PosRel = 384 },
                       
                    })
            {
                WaveCSV = "AF_60xOil_Dish_乗り上げ_2013-06-12T16-53-58",
                LensName = "UPLSApo60xO",
                SampleName = "Dish",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(258881, 0),
            });

          

            // Peaks fall off within 131 of the first, from 4526 / 32736 ≈ 0.138258 at PosRel 50
            // down to 547 / 32736 ≈ 0.016709 at PosRel 131.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 250157, I = 32736, Ix = 1, IR = 1,        PosRel = 0   },
						new PeakInfo { N = 2, P = 250207, I = 4526,  Ix = 2, IR = 0.138258f,PosRel = 50  },
						new PeakInfo { N = 3, P = 250227, I = 2360,  Ix = 3, IR = 0.072092f,PosRel = 70  },
						new PeakInfo { N = 4, P = 250239, I = 1816,  Ix = 4, IR = 0.055474f,PosRel = 82  },
						new PeakInfo { N = 5, P = 250251, I = 1208,  Ix = 5, IR = 0.036901f,PosRel = 94  },
						new PeakInfo { N = 6, P = 250288, I = 547,   Ix = 6, IR = 0.016709f,PosRel = 131 },
                        
                    })
            {
                WaveCSV = "AF_100xOil_Dish_2013-06-12T15-09-41",
                LensName = "UPLSApo100xO",
                SampleName = "Dish",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(250157, 0),
            });


         

            // The largest I, 30417, is last. The first entry gets 23729 / 30417 ≈ 0.780123, and
            // AF_GETRESULT_0 matches its P, 250593.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 2, P = 250593, I = 23729, Ix = 1, IR = 0.780123f,PosRel = 0   },
						new PeakInfo { N = 3, P = 250689, I = 931,   Ix = 2, IR = 0.030608f,PosRel = 96  },
						new PeakInfo { N = 1, P = 250742, I = 30417, Ix = 3, IR = 1,        PosRel = 149 },
                    })
            {
                WaveCSV = "AF_100xOil_Dish_2013-06-12T16-40-45",
                LensName = "UPLSApo100xO",
                SampleName = "Dish",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(250593, 0),
            });


            // The first entry, 17 before the largest, gets 16988 / 22176 ≈ 0.766053.
            // AF_GETRESULT_0 equals the largest peak's P, 250402.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 2, P = 250385, I = 16988, Ix = 1, IR = 0.766053f,PosRel = 0    },
						new PeakInfo { N = 1, P = 250402, I = 22176, Ix = 2, IR = 1,        PosRel = 17   },
						new PeakInfo { N = 3, P = 250482, I = 750,   Ix = 3, IR = 0.03382f, PosRel = 97   },
						new PeakInfo { N = 7, P = 250504, I = 483,   Ix = 4, IR = 0.02178f, PosRel = 119  },
						new PeakInfo { N = 5, P = 250522, I = 490,   Ix = 5, IR = 0.022096f,PosRel = 137  },
						new PeakInfo { N = 6, P = 250555, I = 490,   Ix = 6, IR = 0.022096f,PosRel = 170  },
						new PeakInfo { N = 4, P = 250561, I = 501,   Ix = 7, IR = 0.022592f,PosRel = 176  },
                       
                    })
            {
                WaveCSV = "AF_100xOil_Dish_2013-06-12T16-42-29",
                LensName = "UPLSApo100xO",
                SampleName = "Dish",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(250402, 0),
            });


            // 679 / 23438 ≈ 0.02897 for the N = 2 entry at PosRel 81.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 250566, I = 23438, Ix = 1, IR = 1,        PosRel = 0   },
						new PeakInfo { N = 5, P = 250631, I = 490,   Ix = 2, IR = 0.020906f,PosRel = 65  },
						new PeakInfo { N = 2, P = 250647, I = 679,   Ix = 3, IR = 0.02897f, PosRel = 81  },
						new PeakInfo { N = 3, P = 250678, I = 494,   Ix = 4, IR = 0.021077f,PosRel = 112 },
						new PeakInfo { N = 4, P = 250701, I = 494,   Ix = 5, IR = 0.021077f,PosRel = 135 },
                       
                    })
            {
                WaveCSV = "AF_100xOil_Dish_2013-06-12T16-43-17",
                LensName = "UPLSApo100xO",
                SampleName = "Dish",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(250566, 0),
            });


          

            // The first entry, 15 before the largest, gets 13354 / 29137 ≈ 0.458318.
            // AF_GETRESULT_0 equals that first P.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 2, P = 250108, I = 13354, Ix = 1,  IR = 0.458318f,PosRel = 0   },
						new PeakInfo { N = 1, P = 250123, I = 29137, Ix = 2,  IR = 1,        PosRel = 15  },
						new PeakInfo { N = 3, P = 250165, I = 842,   Ix = 3,  IR = 0.028898f,PosRel = 57  },
						new PeakInfo { N = 4, P = 250171, I = 835,   Ix = 4,  IR = 0.028658f,PosRel = 63  },
						new PeakInfo { N = 5, P = 250192, I = 519,   Ix = 5,  IR = 0.017812f,PosRel = 84  },
						new PeakInfo { N = 10,P = 250214, I = 494,   Ix = 6,  IR = 0.016954f,PosRel = 106 },
						new PeakInfo { N = 8, P = 250235, I = 501,   Ix = 7,  IR = 0.017195f,PosRel = 127 },
						new PeakInfo { N = 7, P = 250249, I = 504,   Ix = 8,  IR = 0.017298f,PosRel = 141 },
						new PeakInfo { N = 9, P = 250262, I = 497,   Ix = 9,  IR = 0.017057f,PosRel = 154 },
						new PeakInfo { N = 6, P = 250275, I = 515,   Ix = 10, IR = 0.017675f,PosRel = 167 },
                       
						 
                    })
            {
                WaveCSV = "AF_100xOil_Dish_2013-06-12T18-01-57",
                LensName = "UPLSApo100xO",
                SampleName = "Dish",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(250108, 0),
            });


            
            // SampleName Prepared Slide first appears here. 648 / 32736 ≈ 0.019795 at PosRel 1145.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1,P = 243791, I = 32736, Ix = 1, IR = 1,        PosRel = 0    },
						new PeakInfo { N = 2,P = 244936, I = 648,   Ix = 2, IR = 0.019795f,PosRel = 1145 },
						new PeakInfo { N = 3,P = 245406, I = 560,   Ix = 3, IR = 0.017107f,PosRel = 1615 },
                       
                    })
            {
                WaveCSV = "AF_10xDry_Prepared Slide_2013-06-12T09-51-01",
                LensName = "UPLSApo10x2",
                SampleName = "Prepared Slide",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(243791, 0),
            });


            // 9862 / 32736 ≈ 0.301259 at PosRel 1575. AF_GETRESULT_0 (247926) is one below the
            // first P.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1,P = 247927, I = 32736, Ix = 1, IR = 1,        PosRel = 0    },
						new PeakInfo { N = 3,P = 248892, I = 192,   Ix = 2, IR = 0.005865f,PosRel = 965  },
						new PeakInfo { N = 2,P = 249502, I = 9862,  Ix = 3, IR = 0.301259f,PosRel = 1575 },
						new PeakInfo { N = 4,P = 250157, I = 179,   Ix = 4, IR = 0.005468f,PosRel = 2230 },
                       
                    })
            {
                WaveCSV = "AF_20xDry_Dish_2013-06-12T11-25-19",
                LensName = "UPLSApo20x",
                SampleName = "Dish",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(247926, 0),
            });

         

            // 1026 / 32736 ≈ 0.031342 and 853 / 32736 ≈ 0.026057, at PosRel 1118 and 1570.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 243496, I = 32736, Ix = 1, IR = 1,        PosRel = 0    },
						new PeakInfo { N = 2, P = 244614, I = 1026,  Ix = 2, IR = 0.031342f,PosRel = 1118 },
						new PeakInfo { N = 3, P = 245066, I = 853,   Ix = 3, IR = 0.026057f,PosRel = 1570 },
                       
                    })
            {
                WaveCSV = "AF_20xDry_Prepared Slide_2013-06-12T09-54-11",
                LensName = "UPLSApo20x",
                SampleName = "Prepared Slide",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(243496, 0),
            });


            // 1258 / 32736 ≈ 0.038429 at PosRel 1110 for the N = 2 entry.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1,P = 243220, I = 32736, Ix = 1, IR = 1,        PosRel = 0    },
						new PeakInfo { N = 3,P = 243870, I = 448,   Ix = 2, IR = 0.013685f,PosRel = 650  },
						new PeakInfo { N = 4,P = 243980, I = 405,   Ix = 3, IR = 0.012372f,PosRel = 760  },
						new PeakInfo { N = 2,P = 244330, I = 1258,  Ix = 4, IR = 0.038429f,PosRel = 1110 },
						new PeakInfo { N = 5,P = 244830, I = 544,   Ix = 5, IR = 0.016618f,PosRel = 1610 },
						new PeakInfo { N = 6,P = 245200, I = 213,   Ix = 6, IR = 0.006507f,PosRel = 1980 },
						new PeakInfo { N = 8,P = 245290, I = 117,   Ix = 7, IR = 0.003574f,PosRel = 2070 },
						new PeakInfo { N = 7,P = 245560, I = 138,   Ix = 8, IR = 0.004216f,PosRel = 2340 },
                       
                        
                    })
            {
                WaveCSV = "AF_20xDry_Prepared Slide_2013-06-12T10-21-52",
                LensName = "UPLSApo20x",
                SampleName = "Prepared Slide",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(243220, 0),
            });



             // Seven peaks within a factor of two of each other. The largest, 2467, is last, so
             // 1639 / 2467 ≈ 0.66437 and PosRel is 261306 − 260838 = 468. AF_GETRESULT_0 equals
             // that last P.
             wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 2, P = 260838, I = 1639, Ix = 1, IR = 0.66437f, PosRel = 0    },
						new PeakInfo { N = 4, P = 260863, I = 1720, Ix = 2, IR = 0.697203f,PosRel = 25   },
						new PeakInfo { N = 5, P = 260888, I = 1603, Ix = 3, IR = 0.649777f,PosRel = 50   },
						new PeakInfo { N = 3, P = 260919, I = 1781, Ix = 4, IR = 0.72193f, PosRel = 81   },
						new PeakInfo { N = 6, P = 261003, I = 1585, Ix = 5, IR = 0.642481f,PosRel = 165  },
						new PeakInfo { N = 7, P = 261132, I = 1297, Ix = 6, IR = 0.52574f, PosRel = 294  },
						new PeakInfo { N = 1, P = 261306, I = 2467, Ix =7 , IR = 1,        PosRel = 468  },
                       
                    })
            {
                WaveCSV = "AF_40xOil_Dish_2013-06-12T11-45-15",
                LensName = "UPLFLN40xO",
                SampleName = "Dish",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(261306, 0),
            });


           // 2083 / 2449 ≈ 0.850551 at PosRel 83. AF_GETRESULT_0 equals the first P.
           wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 260297, I = 2449, Ix = 1, IR = 1,        PosRel = 0    },
						new PeakInfo { N = 2, P = 260380, I = 2083, Ix = 2, IR = 0.850551f,PosRel = 83   },
						 
                    })
            {
                WaveCSV = "AF_40xOil_Dish_2013-06-12T11-46-39",
                LensName = "UPLFLN40xO",
                SampleName = "Dish",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(260297, 0),
            });


               // The largest I, 3274, is at Ix = 4: 1770 / 3274 ≈ 0.540623 and 2577 / 3274 ≈
               // 0.787111. AF_GETRESULT_0 equals the Ix = 4 P.
               wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 5, P = 262947, I = 1770, Ix = 1, IR = 0.540623f,PosRel = 0    },
						new PeakInfo { N = 4, P = 263036, I = 1973, Ix = 2, IR = 0.602627f,PosRel = 89   },
						new PeakInfo { N = 2, P = 263123, I = 2577, Ix = 3, IR = 0.787111f,PosRel = 176  },
						new PeakInfo { N = 1, P = 263248, I = 3274, Ix = 4, IR = 1,        PosRel = 301  },
						new PeakInfo { N = 3, P = 263357, I = 2122, Ix = 5, IR = 0.648137f,PosRel = 410  },
                       
						 
                    })
            {
                WaveCSV = "AF_40xOil_Dish_2013-06-12T11-48-33",
                LensName = "UPLFLN40xO",
                SampleName = "Dish",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(263248, 0),
            });


            // The largest I, 2140, is last. The N = 2 entry at Ix = 2 has 2080 / 2140 ≈ 0.971963,
            // and AF_GETRESULT_0 equals that entry's P, 262385.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 3, P = 262290, I = 1589, Ix = 1, IR = 0.742523f,PosRel = 0    },
						new PeakInfo { N = 2, P = 262385, I = 2080, Ix = 2, IR = 0.971963f,PosRel = 95   },
						new PeakInfo { N = 4, P = 262509, I = 1333, Ix = 3, IR = 0.622897f,PosRel = 219  },
						new PeakInfo { N = 1, P = 262777, I = 2140, Ix = 4, IR = 1,        PosRel = 487  },
                      
                    })
            {
                WaveCSV = "AF_40xOil_Dish_2013-06-12T11-49-49",
                LensName = "UPLFLN40xO",
                SampleName = "Dish",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(262385, 0),
            });


            
            // Single peak; AF_GETRESULT_0 equals its P.
            wave.Add(new AFWavePeakPattern(new PeakInfo[] 
                    {
                        new PeakInfo { N = 1, P = 250524, I = 10958, Ix = 1, IR = 1, PosRel = 0   },
                    })
            {
                WaveCSV = "AF_60xOil_Dish_2013-06-12T15-53-02",
                LensName = "UPLSApo60xO",
                SampleName = "Dish",
                Pattern = EPattern.Fine,
                AF_GETRESULT_0 = new PeakInfo(250524, 0),
            });
           
            
            // Returns the filled List through its IEnumerable interface. Each call rebuilds every
            // object above, so repeated calls pay the full construction cost each time.
            return wave;
           
        }
    }
}
