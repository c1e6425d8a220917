// Written for this assembly: the ICM twin's CellPathfinderFeatureDataBase
// (Welbetor.LS.ICM.Analysis.DBManager) reads the feature DB through this assembly's internal
// table classes (TableInfo, WellInfo, ObjectGateData, ... and their column defines); the tests
// reach the table definitions the same way.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Welbetor.LS.ICM.Analysis.DBManager")]
[assembly: InternalsVisibleTo("Welbetor.Tests")]
