/*
 * Represents a path as an immutable chain of steps, each pointing back to the path before it, with
 * a running total cost.
 */
using System.Collections;
using System.Collections.Generic;

namespace DalreLor.Shared.Hex.Pathfinding
{
	public class HexPath<Node> : IEnumerable<Node>
	{
		public Node LastStep { get; private set; }
		public HexPath<Node> PreviousSteps { get; private set; }
		public double TotalCost { get; private set; }

		private HexPath (Node lastStep, HexPath<Node> previousSteps, double totalCost)
		{
			this.LastStep = lastStep;
			this.PreviousSteps = previousSteps;
			this.TotalCost = totalCost;
		}

		public HexPath (Node start)
			: this (start, null, 0)
		{
		}

		/// <summary>
		/// Returns a new path and leaves this one unchanged, so several branches can share one
		/// prefix. For example, starting at A, AddStep(B, 2).AddStep(C, 3) has TotalCost 5.
		/// </summary>
		public HexPath<Node> AddStep (Node step, double stepCost)
		{
			return new HexPath<Node> (step, this, TotalCost + stepCost);
		}

		/// <summary>
		/// Yields from the last step back to the start, the same order GetPathInverted returns.
		/// GetPath reverses this to start-first, for example [A, B, C].
		/// </summary>
		public IEnumerator<Node> GetEnumerator ()
		{
			for (HexPath<Node> p = this; p != null; p = p.PreviousSteps)
				yield return p.LastStep;
		}

		IEnumerator IEnumerable.GetEnumerator ()
		{
			return GetEnumerator ();
		}

		public List<Node> GetPath ()
		{
			var items = new List<Node> ();
			for (HexPath<Node> p = this; p != null; p = p.PreviousSteps)
				items.Add (p.LastStep);
			items.Reverse ();
			return items;
		}

		public List<Node> GetPathInverted ()
		{
			var items = new List<Node> ();
			for (HexPath<Node> p = this; p != null; p = p.PreviousSteps)
				items.Add (p.LastStep);
			return items;
		}
	}
}
