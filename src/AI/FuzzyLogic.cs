using UnityEngine;

namespace AI
{
	/// <summary>
	/// Stateless helpers for fuzzy truth values, normally kept in [0..1], where AND is a product
	/// and OR is the probabilistic sum.
	/// </summary>
	public static class FuzzyLogic
	{
		/// <summary>
		/// Return x
		/// </summary>
		/// <param name="x">in [0..1]</param>
		/// <returns>[0..1]</returns>
		public static float YES (float x)
		{
			return x;
		}

		/// <summary>
		/// Return 1 - x
		/// </summary>
		/// <param name="x">1 - x</param>
		/// <returns></returns>
		public static float NOT (float x)
		{
			return 1.0f - x;
		}

		/// <summary>
		/// Return x * y
		/// </summary>
		/// <param name="x"> [0..1]</param>
		/// <param name="y"> [0..1]</param>
		/// <returns> [0..1]</returns>
		public static float AND (float x, float y)
		{
			return x * y;
		}

		/// <summary>
		///  Return x + y - (x * y) 
		/// </summary>
		/// <param name="x">[0..1]</param>
		/// <param name="y">[0..1]</param>
		/// <returns> [0..1]</returns>
		public static float OR (float x, float y)
		{
			// Stays in [0..1] for inputs in range, e.g. OR(0.5, 0.5) = 0.75.
			return x + y - (x * y); 	
		}

		/// <summary>
		/// Returns x * (1-y) + (1-x) * y - x * (1-y) * ((1-x) * y);
		/// </summary>
		/// <param name="x">[0...1]</param>
		/// <param name="y">[0..1]</param>
		/// <returns> [0..1]</returns>
		public static float XOR (float x, float y)
		{
			// Builds x AND NOT y OR NOT x AND y from the same product and sum rules, e.g. XOR(1,
			// 0) = 1 and XOR(0.5, 0.5) = 0.4375.
			return x * (1.0f - y) + (1.0f - x) * y - x * (1.0f - y) * ((1.0f - x) * y);
		}

		/// <summary>
		/// Returns a float between min and max depending on how close x is to max. 0 is far and 1 is close.
		/// </summary>
		/// <param name="x">[0..1]</param>
		/// <param name="min">min</param>
		/// <param name="max">max</param>
		/// <param name="clamp">If true, x is clamped between min and max. True by default.</param>
		/// <returns></returns>
		public static float IsItMax (float x, float min, float max, bool clamp = true)
		{
			// With clamp, values outside [min..max] saturate to 0 or 1 before the linear ramp is
			// used.
			if (clamp)
			{
				if (x > max)
					return 1.0f;
				
				if (x < min)
					return 0.0f;
			}
			else
			{
				// Without clamp, values above max return x / max, which can exceed 1; values below
				// min fall through and give a negative result.
				if (x > max)
					return x / max;
			}
			// Linear ramp, e.g. x = 5, min = 0, max = 10 gives 0.5. Divides by zero when min
			// equals max.
			return (x - min) / (max - min);
		}

		/// <summary>
		/// Returns a float between min and max depending on how far x is from min. 0 is closer and 1 is far.
		/// </summary>
		/// <param name="x">[0..1]</param>
		/// <param name="min">min</param>
		/// <param name="max">max</param>
		/// <param name="clamp">If true, x is clamped between min and max. True by default.</param>
		/// <returns></returns>
		public static float IsItMin (float x, float min, float max, bool clamp = true)
		{
			if (clamp)
			{
				if (x > max)
					return 0.0f;

				if (x < min)
					return 1.0f;
			}
			// Mirror of IsItMax, e.g. x = 2, min = 0, max = 10 gives 0.8. With no clamp,
			// out-of-range values leave [0..1].
			return 1.0f - (x - min) / (max - min);
		}

		/// <summary>
		/// Returns a value that is along a parabola with x along the x-axis and y along the y-axis.
		/// </summary>
		/// <param name="x">[0..1]</param>
		/// <param name="min">min</param>
		/// <param name="max">max</param>
		/// <returns></returns>
		public static float IsItEqual (float x, float min, float max)
		{
			// The parabola is 0 at min and max and peaks at 1 at the midpoint, e.g. min = 0, max =
			// 10, x = 5 gives 1.
			if (x < min || x > max)
				return 0.0f;
			else
				return (4.0f * (x - min) * (x - max)) / ((max - min) * (min - max));
		}

		/// <summary>
		/// Gets the actual value given a fuzzy condition that was calculated.
		/// </summary>
		/// <param name="z">Fuzzy value [0..1]</param>
		/// <param name="min">min</param>
		/// <param name="max">max</param>
		/// <returns></returns>
		public static float Defuzzify (float z, float min, float max)
		{
			// Inverse of the linear ramp, e.g. z = 0.25 over [10..30] gives 15.
			return min + z * (max - min);
		}

		/// <summary>
		/// Evaluates the conditions and behaviors that were given. Uses the behavior matrix to determine the results of the conditions.
		/// </summary>
		/// <param name="NUM_CONDITIONS">Number of conditions in sConditions</param>
		/// <param name="conditions">Array of conditions</param>
		/// <param name="NUM_BEHAVIORS">Number of behaviors in sBehaviors</param>
		/// <param name="behaviors">Array of behaviors where each index is the fuzzy output for that behavior </param>
		/// <returns></returns>
		public static float EvaluateBehaviorMatrix (int NUM_CONDITIONS, float[] conditions, int NUM_BEHAVIORS, float[] behaviors)
		{
			// Needs exactly 2^C behaviors, one per truth-table row; 2 << (C - 1) equals 1 << C for
			// C >= 1. On a mismatch the result is 0, which means no preference.
			if (NUM_BEHAVIORS != (2 << (NUM_CONDITIONS - 1))) // Therefore need 2 ^ C behaviors (2 to the C power)   
				return 0.0f;

			float result = 0.0f;
			for (int behaviorIndex = 0; behaviorIndex < NUM_BEHAVIORS; behaviorIndex++)
			{
				float behaviorResult = behaviors[behaviorIndex];

				for (int condIndex = 0; condIndex < NUM_CONDITIONS; condIndex++)
				{
					float conditionResult = conditions[condIndex];
					int mask = 1 << condIndex;

					// Bit n of the behavior index selects whether condition n is taken as is (bit
					// set) or negated (bit clear). For example, row 0 is the row where every
					// condition is false.
					if ((behaviorIndex & mask) == 0)
					{
						conditionResult = FuzzyLogic.NOT(conditionResult);
					}
					behaviorResult = FuzzyLogic.AND(behaviorResult, conditionResult);
				}
				// Rows are merged with fuzzy OR, so the result stays in [0..1] when the weights
				// and conditions do.
				result = FuzzyLogic.OR(result, behaviorResult);
			}
			return result;
		}

		/// <summary>
		/// Chooses the state depending on the conclusions that were given.
		/// </summary>
		/// <param name="nNumConclusions">Number of conclusions in rgConclusions array</param>
		/// <param name="conclusions">Conclusions for each state</param>
		/// <param name="forceNormalize">Whether or not this method should normalize the conclusions if it is not needed. False by default</param>
		/// <returns>The index of the chosen state</returns>
		public static int ChooseState (int nNumConclusions, float[] conclusions, bool forceNormalize = false)
		{
			// A return of -1 means no state was chosen; callers must check for it before indexing.
			if (nNumConclusions <= 0 || conclusions == null)
				return -1;

			// copy conclusion vector 
			float[] rgNormalized = new float[nNumConclusions]; 
			// Keeps the original index of each conclusion so the sort below can be reversed when
			// one is picked.
			float[] rgConclIndex = new float[nNumConclusions];

			for (int i = 0; i < nNumConclusions; i++)
			{
				rgNormalized[i] = conclusions[i];
				rgConclIndex[i] = i;
			}

			int j;
			float tempFloat;
			int tempInt;

			float total = 0.0f;
			for (int i = 0; i < nNumConclusions; i++)
			{
				total += conclusions[i];
			}

			// if they are all zeroed out, then no state is chosen.
			if (total <= 0.0001f)
				return -1;

			// Totals at or below 1 are left unscaled unless forced, so leftover probability (1 -
			// total) can give no pick; e.g. total 0.6 leaves about a 40% chance of -1.
			if (total > 1.0f || forceNormalize)
			{
				// normalize the conclusions vector 
				for (int i = 0; i < nNumConclusions; i++)
				{
					rgNormalized[i] /= total;
				}
			}
			// Sort the Set
			for (int i = 0; i < nNumConclusions; i++)
			{
				// Selection sort, ascending. The starting minimum of 1.0 assumes normalised
				// values; any value of 1 or more leaves the slot in place.
				float min = 1.0f;
				int index = i;
				for (j = i; j < nNumConclusions; j++)
				{
					if (rgNormalized[j] < min)
					{
						min = rgNormalized[j];
						index = j;
					}
				}

				tempFloat = rgNormalized[i];
				rgNormalized[i] = rgNormalized[index];
				rgNormalized[index] = tempFloat;

				tempInt = (int)rgConclIndex[i];
				rgConclIndex[i] = rgConclIndex[index];
				rgConclIndex[index] = tempInt;
			}
				
			// Roulette pick on an integer scale of 32000: each entry wins roughly in proportion to
			// its share of the total.
			int chosen = UnityEngine.Random.Range(1, 32001);
			float runningTotal = 0.0f;

			for (int i = 0; i < nNumConclusions; i++)
			{
				runningTotal += rgNormalized[i];
				if (chosen < (int)(runningTotal * 32000.0f))
				{
					return (int)rgConclIndex[i];
				}
			}

			// Reached when the draw lands past the cumulative total, which happens when the total
			// is under 1 or the sum is slightly short of 1 after rounding.
			return -1;
		}

		/// <summary>
		/// Adjusts the desire to use the corresponding behavior.
		/// </summary>
		/// <param name="nNumConditions">Number of conditions in the array C</param>
		/// <param name="C">Conditions</param>
		/// <param name="nNumBehaviors">Number of behaviors in the array B</param>
		/// <param name="B">Behaviors</param>
		/// <param name="fDelta">Determines whether the C condition should decrease or increase a particular behavior</param>
		public static void MindWarp (int nNumConditions, float[] C, int nNumBehaviors, ref float[] B, float fDelta)
		{
			// Moves each behavior weight toward 1 (positive delta) or toward 0 (negative delta),
			// scaled by how closely the current conditions match that behavior's truth-table row.
			// Results are clamped to [0..1]. B needs at least nNumBehaviors entries.
			float fCloseness;
			int i;
			for (i = 0; i < nNumBehaviors; i++)
			{
				fCloseness = ComputeCloseness(nNumConditions, i, C);
				if (fDelta < 0.0f)
				{
					// The decrease is proportional to the current weight, e.g. B = 0.5, delta =
					// -0.4, closeness 1 gives 0.3.
					B[i] -= Mathf.Abs(B[i] * fDelta  * fCloseness);
				}
				else if (fDelta > 0.0f)
				{
					// The increase is proportional to the distance left to 1, e.g. B = 0.5, delta
					// = 0.4, closeness 1 gives 0.7.
					B[i] += (1.0f - B[i]) * fDelta * fCloseness;
				}

				if (B[i] > 1.0f)
				{
					B[i] = 1.0f;
				}
				else if (B[i] < 0.0f)
				{
					B[i] = 0.0f;
				}
			}
		}

		/// <summary>
		/// Computes the closeness.
		/// </summary>
		/// <returns>The closeness.</returns>
		/// <param name="nNumConditions">N number conditions.</param>
		/// <param name="nExtremeCondition">N extreme condition.</param>
		/// <param name="C">C.</param>
		private static float ComputeCloseness(int nNumConditions, int nExtremeCondition, float[] C)
		{
			// Closeness is 1 minus the fuzzy distance between the conditions and the crisp row
			// that behavior index i encodes.
			float[] extremeCondition = new float[nNumConditions];
			ComputeExtremeCondition(nNumConditions, nExtremeCondition, extremeCondition);

			return NOT(ComputeDistance(nNumConditions, extremeCondition, C));
		}

		/// <summary>
		/// Computes the distance between two condition arrays.
		/// </summary>
		/// <returns>The distance.</returns>
		/// <param name="nNumElements">N number elements.</param>
		/// <param name="z1">Z1.</param>
		/// <param name="z2">Z2.</param>
		private static float ComputeDistance(int nNumElements, float[] z1, float[] z2)
		{
			float dotProduct = 0.0f;

			// Starts with element 0, so nNumElements must be at least 1. Each term is XOR squared
			// through AND, and the terms are combined with fuzzy OR.
			dotProduct = AND( XOR(z1[0], z2[0]) , XOR(z1[0], z2[0]));

			for (int n = 1; n < nNumElements; n++)
			{
				dotProduct = OR(dotProduct,  AND( XOR(  z1[n], z2[n] ) ,  XOR(z1[n], z2[n])));
			}

			return dotProduct;
		}

		/// <summary>
		/// Computes an arry with conditions that are set true if it is an extreme case, and false if not.
		/// </summary>
		/// <param name="nNumConditions">N number conditions.</param>
		/// <param name="nExtremeCondition">N extreme condition.</param>
		/// <param name="EC">E c.</param>
		private static void ComputeExtremeCondition(int nNumConditions, int nExtremeCondition, float[] EC)
		{
			int n;
			for (n = 0; n < nNumConditions; n++)
			{
				// Condition n is set to 1 where bit n of the row index is set, e.g. row 5 with 3
				// conditions gives {1, 0, 1}.
				EC[n] = ((nExtremeCondition & (1<<n)) > 0) ? 1.0f : 0.0f;
			}
		}


	}
}
