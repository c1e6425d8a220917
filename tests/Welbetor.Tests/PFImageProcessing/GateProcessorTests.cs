using System.Collections.Generic;
using Welbetor.LS.PFAnalysis.GateProcessor;
using Xunit;

namespace Welbetor.Tests
{
    public class GateProcessorTests
    {
        [Fact]
        public void LinearGateKeepsTheObjectsInsideItsRangeAndDropsTheRest()
        {
            var gate = new GateProcessor();
            long[] ids = { 1, 2, 3, 4, 5 };
            double[] area = { 5, 12, 20, 30, 45 };

            // Bounds are inclusive at the top: area 30 passes a 10..30 gate, while 5 and 45 fall
            // outside. The first array is the parent population; the second is aligned index by
            // index with the value array.
            long[] kept = gate.GateLinear(ids, ids, area, 10m, 30m);

            Assert.Equal(new long[] { 2, 3, 4 }, kept);
        }

        [Fact]
        public void LinearGateTakesOnlyTheParentPopulationAndOnALogAxisNeverPassesZero()
        {
            var gate = new GateProcessor();
            long[] ids = { 1, 2, 3, 4 };
            double[] x = { 0, 50, 500, 5000 };

            // Only objects 1, 2 and 3 belong to the parent population.
            Assert.Equal(new long[] { 2 }, gate.GateLinear(new long[] { 1, 2, 3 }, ids, x, 10m, 100m));
            // On a log axis 0 cannot be placed, so it stays out even of a range that starts below it.
            Assert.Equal(new long[] { 2, 3 }, gate.GateLinear(ids, ids, x, 0.001m, 1000m, true));
        }

        [Fact]
        public void PolygonGateKeepsThePointsInsideTheShape()
        {
            var gate = new GateProcessor();
            long[] ids = { 1, 2, 3 };
            double[] x = { 1, 5, 2 };
            double[] y = { 1, 5, 0.5 };
            var polyX = new List<decimal> { 0, 4, 0 };
            var polyY = new List<decimal> { 0, 0, 4 };

            // Only points inside the triangle (0,0), (4,0), (0,4) pass: (2, 0.5) does, (5, 5) does
            // not.
            Assert.Equal(new long[] { 1, 3 }, gate.GatePolygon(ids, ids, x, y, polyX, polyY));
            // A vertex at 0 cannot be shown on a log axis, so the gate selects nothing.
            Assert.Empty(gate.GatePolygon(ids, ids, x, y, polyX, polyY, true, false));
            // Vertex lists of different lengths are refused.
            Assert.Empty(gate.GatePolygon(ids, ids, x, y, polyX, new List<decimal> { 0, 0 }));
        }

        [Fact]
        public void LogicGatesCombineTwoPopulationsInOrder()
        {
            var gate = new GateProcessor();
            long[] a = { 5, 1, 3 };
            long[] b = { 3, 4, 5 };

            // Results come back in ascending order whatever the input order: a lists 5 before 3,
            // yet And gives 3, 5.
            Assert.Equal(new long[] { 3, 5 }, gate.LogicGate(logicalFormulaEnum.And, a, b));
            Assert.Equal(new long[] { 1, 3, 4, 5 }, gate.LogicGate(logicalFormulaEnum.Or, a, b));
            // Sub keeps what is in the first population and not in the second.
            Assert.Equal(new long[] { 1 }, gate.LogicGate(logicalFormulaEnum.Sub, a, b));
            // An empty operand gives an empty And.
            Assert.Empty(gate.LogicGate(logicalFormulaEnum.And, a, new long[0]));
        }

        [Fact]
        public void AHingeGateKeepsAnObjectOnItsCentreInListOrderSoItsResultCanBeAParent()
        {
            var gate = new GateProcessor();
            long[] ids = { 1, 2, 3 };
            double[] x = { 3, 2, 6 };
            double[] y = { 3, 2, 3 };

            // Object 2 lies on the hinge centre (2, 2).
            long[] kept = gate.GateQuadtreeWithHingeS1TopRight(ids, ids, x, y, 2m, 2m, 2m, 5m, 10m, 10m);

            Assert.Equal(new long[] { 1, 2, 3 }, kept);
            // The hinge result is fed in as a parent: x of 3 and 2 lie in 0..5, so 1 and 2 pass
            // and 6 drops.
            Assert.Equal(new long[] { 1, 2 }, gate.GateLinear(kept, ids, x, 0m, 5m));
        }

        [Fact]
        public void APreviewHingeGateSkipsANaNAndGivesItsCentreObjectAsAPosition()
        {
            var preview = new GateProcessorPreview();
            long[] ids = { 10, 20, 30, 40 };
            double[] x = { double.NaN, 3, 2, 6 };
            double[] y = { 1, 3, 2, 3 };

            // Positions: 2 is on the hinge centre (2, 2), 1 and 3 lie inside.
            Assert.Equal(new long[] { 2, 1, 3 }, preview.GateQuadtreeWithHingeS1TopRight(ids, x, y, 2m, 2m, 2m, 5m, 10m, 10m));
        }
    }
}
