/*
 * Builds the browser tree of TestIndex through the node layer. Children come back as (ID, node
 * type, patient ID) triples, and parents from GetParentAsync as (ID, node type) pairs;
 * GetParentSimple takes the patient ID and answers without awaiting. A patient's children are its
 * plans and an AllData node that has the patient's ID, and that node holds the patient's doses,
 * plans, RT images, series and structure sets.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using NewBL;
using Xunit;

namespace NewBL.Tests
{
    public class NodeTests
    {
        [Fact]
        public async Task BrowserTreeOfAPatient()
        {
            var node_bl = new Layers(TestIndex.Create()).Node;

            // Patient 1 has the complete plan, the stub plan and its AllData node, in that order.
            var children = (await node_bl.GetChildrenAsync(1, NodeType.Patient)).ToList();
            Assert.Equal(new[] { Tuple.Create(TestIndex.PlanID, NodeType.Plan, 1L), Tuple.Create(TestIndex.StubPlanID, NodeType.Plan, 1L),
                                 Tuple.Create(1L, NodeType.AllData, 1L) }, children);
            // Children are grouped by type in the order dose, plan, RT image, series, structure
            // set. The doses come as 21 then 20, the order PatientTests expects from
            // GetDosesAsync.
            Assert.Equal(new[] { "21 AllDataDose", "20 AllDataDose", "6 AllDataPlan", "30 AllDataRTImage", "31 AllDataRTImage",
                                 "100 AllDataSeries", "7 AllDataStructureSet" },
                (await node_bl.GetChildrenAsync(1, NodeType.AllData)).Select(child => child.Item1 + " " + child.Item2));
            // A plan node has no children of its own.
            Assert.Empty(await node_bl.GetChildrenAsync(TestIndex.PlanID, NodeType.Plan));
            // GetParentSimple returns the full triple, including patient 1 as its third item.
            Assert.Equal(Tuple.Create(1L, NodeType.AllData, 1L), node_bl.GetParentSimple(20, NodeType.AllDataDose, 1));
            Assert.Equal(Tuple.Create(1L, NodeType.Patient), await node_bl.GetParentAsync(TestIndex.PlanID, NodeType.Plan));
        }

        /// <summary>
        /// Every node type below a patient reaches ID 1: either the patient itself or the AllData
        /// node, which shares the patient's ID.
        /// </summary>
        [Theory]
        [InlineData(NodeType.Plan, TestIndex.StubPlanID, NodeType.Patient)]
        [InlineData(NodeType.AllData, 1, NodeType.Patient)]
        [InlineData(NodeType.AllDataDose, 20, NodeType.AllData)]
        [InlineData(NodeType.AllDataPlan, TestIndex.PlanID, NodeType.AllData)]
        [InlineData(NodeType.AllDataRTImage, 31, NodeType.AllData)]
        [InlineData(NodeType.AllDataSeries, 100, NodeType.AllData)]
        [InlineData(NodeType.AllDataStructureSet, 7, NodeType.AllData)]
        public async Task ParentOfEachNodeTypeIsFoundInTheIndex(NodeType _node_type, long _node_id, NodeType _parent_type)
        {
            var node_bl = new Layers(TestIndex.Create()).Node;

            Assert.Equal(Tuple.Create(1L, _parent_type), await node_bl.GetParentAsync(_node_id, _node_type));
        }

        [Fact]
        public async Task NodesWithoutParentGiveNull()
        {
            var node_bl = new Layers(TestIndex.Create()).Node;

            // A patient is a root and dose 99 is not in the index, so both give null rather than
            // throwing; GetParentSimple gives null for a patient as well.
            Assert.Null(await node_bl.GetParentAsync(1, NodeType.Patient));
            Assert.Null(await node_bl.GetParentAsync(99, NodeType.AllDataDose));
            Assert.Null(node_bl.GetParentSimple(1, NodeType.Patient, 1));
        }
    }
}
