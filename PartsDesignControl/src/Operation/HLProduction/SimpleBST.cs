using System.Collections;

namespace PartsDesignControl.Operation.HLProduction
{
	/// <summary>
	/// A binary search tree of distinct values (order ids): add keeps each value once,
	/// getNodeValueList hands them out in ascending order.
	/// </summary>
	public class SimpleBST
	{
		private class Node
		{
			public uint value;
			public Node left;
			public Node right;

			public Node( uint val )
			{
				value = val;
			}
		}

		private Node mRoot;

		public SimpleBST()
		{
		}

		public void add( uint val )
		{
			if( mRoot == null )
			{
				mRoot = new Node( val );
				return;
			}

			Node node = mRoot;
			// Stops on the node holding val: either an existing one (a duplicate, so nothing is
			// added) or the child just created.
			while( node.value != val )
			{
				if( val < node.value )
				{
					if( node.left == null )
						node.left = new Node( val );
					node = node.left;
				}
				else
				{
					if( node.right == null )
						node.right = new Node( val );
					node = node.right;
				}
			}
		}

		/// <summary>
		/// Appends to list without clearing it first.
		/// </summary>
		public void getNodeValueList( ArrayList list )
		{
			addInOrder( mRoot, list );
		}

		/// <summary>
		/// Recursion depth equals the tree height. Ids added in ascending order form a chain as
		/// deep as their count.
		/// </summary>
		private static void addInOrder( Node node, ArrayList list )
		{
			if( node == null )
				return;

			addInOrder( node.left, list );
			list.Add( node.value );
			addInOrder( node.right, list );
		}
	}
}
