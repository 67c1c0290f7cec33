/*
 * Doubly linked list that exposes its nodes, so a caller holding a node can unlink it directly and
 * whole lists can be spliced on without copying. Count is kept up to date by hand in every method
 * that changes links.
 */
using System;
namespace TileEngine.Helpers
{
    public class TELinkedList<T>
    {
        public TENode First;
        public TENode Last;
        int count;

        public TELinkedList() { }
        public int Count { get { return count; } }

        void SetCount(int value)
        {
            count = value;
        }

        public void AddLast(T value)
        {
            var node = new TENode() { Value = value };
            AddLast(node);
        }

        /// <summary>
        /// node.Next is not cleared, so the node must not already be linked.
        /// </summary>
        public void AddLast(TENode node)
        {
            if (Last != null) Last.Next = node;
            node.Previous = Last;
            Last = node;
            if (First == null) First = node;
            SetCount(Count + 1);
        }

        /// <summary>
        /// The node is assumed to belong to this list, and Count drops even if it does not. The
        /// removed node keeps its own Next and Previous.
        /// </summary>
        public void Remove(TENode node)
        {
            if (First == node) First = node.Next;
            if (Last == node) Last = node.Previous;
            if (node.Previous != null) node.Previous.Next = node.Next;
            if (node.Next != null) node.Next.Previous = node.Previous;
            SetCount(Count - 1);
        }

        public void Clear()
        {
            First = null;
            Last = null;
            SetCount(0);
        }

        /// <summary>
        /// Links the other list's nodes in place. That list still points at them, so both lists
        /// share nodes afterwards. An empty source list changes nothing.
        /// </summary>
        internal void AppendList(TELinkedList<T> listOfNodes)
        {
            if (listOfNodes.First == null) return;

            if (Last != null) 
                Last.Next = listOfNodes.First;
            
            listOfNodes.First.Previous = Last;

            Last = listOfNodes.Last;

            if (First == null) 
                First = listOfNodes.First;

            SetCount(Count + listOfNodes.Count);
        }

        public class TENode
        {
            public TENode Next;
            public TENode Previous;

            public T Value;
        }
    }
}
