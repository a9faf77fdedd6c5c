/*
 * Combines several EQGraphCalc instances, one per function, all built with the same frequency
 * range, point count and plot options, into a single graph. Update and SetFunctionValid change one
 * function and then raise GraphChanged with that function's index. GetPlotValueArray adds the
 * arrays of valid functions point by point under the shared lock, and phase results then pass
 * through EQGraphCalc.FindBookmark. Range, point count, phase limit, GetPoint and octave width are
 * read from function 0, so at least one function is needed.
 */
using System;
using System.Linq;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DisplayUtils
{
	public class MultiEQGraphCalc : IMultiEQGraphCalc
	{
		public MultiEQGraphCalc(double minFreq, double maxFreq, int numPoints, int numFunctions, bool plotGain = true, bool plotPhase = false, double maxPlottedPhaseDegrees = 180)
		{
			NumFunctions = numFunctions;
			mEQGraphCalc = new EQGraphCalc[NumFunctions];
			for (int i = 0; i < NumFunctions; i++)
			{
				mEQGraphCalc[i] = new EQGraphCalc(minFreq, maxFreq, numPoints, plotGain, plotPhase, maxPlottedPhaseDegrees, false);
			}

			FunctionsValid = Enumerable.Repeat(true, NumFunctions).ToArray();
		}

		/// <summary>
		/// With numFunctions of 0 the array is empty and these members throw
		/// IndexOutOfRangeException.
		/// </summary>
		public double MinFreq => mEQGraphCalc[0].MinFreq;

		public double MaxFreq => mEQGraphCalc[0].MaxFreq;

		public int NumPoints => mEQGraphCalc[0].NumPoints;

		public double MaxPlottedPhaseDegrees => mEQGraphCalc[0].MaxPlottedPhaseDegrees;

		public int NumFunctions { get; private set; }
		private EQGraphCalc[] mEQGraphCalc;
		private bool[] FunctionsValid;
		private object lockObject = new object();

		public void Update(int functionNum, EQGraphValueEventArgs graphValueEventArgs)
		{
			lock (lockObject)
			{
				mEQGraphCalc[functionNum].Update(graphValueEventArgs);
			}
			// The event is raised after the lock is released, so handlers run outside it.
			NotifyGraphChanged(new GraphUpdateEventArgs(functionNum));
		}

		public void SetFunctionValid(int functionNum, bool functionValid)
		{
			FunctionsValid[functionNum] = functionValid;
			NotifyGraphChanged(new GraphUpdateEventArgs(functionNum));
		}

		/// <summary>
		/// Gets the summed plot values of all enabled functions for the given plot type.
		/// </summary>
		public double[] GetPlotValueArray(bool onlyInCircuit, EQGraphPlotType plotType = EQGraphPlotType.db)
		{
			double[] outputArray = new double[NumPoints];

			lock (lockObject)
			{
				for (int i = 0; i < NumFunctions; i++)
				{
					// Only sum enabled functions
					if (FunctionsValid[i])
					{
						bool inCircuit = mEQGraphCalc[i].GraphInCircuit();

						if (!onlyInCircuit || inCircuit) // Out of circuit functions are only skipped when requested
						{
							double[] thisEqBand = mEQGraphCalc[i].GetPlotValueArray(plotType);
							for (int j = 0; j < NumPoints; j++)
							{
								// Bands are added point by point. For example, valid bands giving
								// +3 dB and -1 dB at point j produce +2 dB.
								outputArray[j] += thisEqBand[j];
							}
						}
					}
				}
			}

			// Phase plot only
			if (plotType == EQGraphPlotType.phase)
				EQGraphCalc.FindBookmark(outputArray, MaxPlottedPhaseDegrees);

			return outputArray;
		}

		public double[] GetSinglePlotValueArray(int functionNum, out bool inCircuit, EQGraphPlotType plotType = EQGraphPlotType.db)
		{
			double[] outputArray;
			lock(lockObject)
			{
				// Both reads share one lock, so the flag and the values come from the same state.
				inCircuit = mEQGraphCalc[functionNum].GraphInCircuit();
				outputArray = mEQGraphCalc[functionNum].GetPlotValueArray(plotType);
			}

			// Phase plot only
			if (plotType == EQGraphPlotType.phase)
				EQGraphCalc.FindBookmark(outputArray, MaxPlottedPhaseDegrees);

			return outputArray;
		}

		/// <param name="frequency">Frequency in Hz</param>
		public double GetPoint(double frequency)
		{
			// Any instance could answer, since all share the same frequency range and point count.
			return mEQGraphCalc[0].GetPoint(frequency);
		}

		public double GetOctaveWidth()
		{
			return mEQGraphCalc[0].GetOctaveWidth();
		}

		// -- Events ---
		public event EventHandler<GraphUpdateEventArgs> GraphChanged;

		private void NotifyGraphChanged(GraphUpdateEventArgs index)
		{
			GraphChanged?.Invoke(this, index);
		}
	}
}
