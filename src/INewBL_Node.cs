using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace NewBL
{
    /// <summary>
    /// Navigation over the tree of browser nodes.
    /// </summary>
    public interface INewBL_Node
    {
        /// <summary>
        /// Each tuple holds a node ID, its node type and a third long value.
        /// </summary>
        Tuple<long, NodeType, long> GetParentSimple(long _node_id, NodeType _node_type, long _root_item);
        Task< IEnumerable<Tuple<long, NodeType, long>>> GetChildrenAsync(long _node_id, NodeType _node_type);
        /// <summary>
        /// Looks the parent up in the data model; null for a node type without a parent.
        /// </summary>
        Task<Tuple<long, NodeType>> GetParentAsync(long _node_id, NodeType _node_type);
    }
}
