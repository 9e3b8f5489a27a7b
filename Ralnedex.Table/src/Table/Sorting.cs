/*
 * Sorts float, int and string arrays in place, ascending or descending, and can report for each
 * output position the original index of the element now there. Each sort first asks PreSorted or
 * PreRevSorted whether the array is already in the wanted order and returns at once. If
 * checkPreSort is set and the array is in the opposite order, it reverses both arrays instead.
 * Otherwise it copies the keys into a 1-based working array beside their original indices and runs
 * a quicksort with median-of-three pivots and an explicit stack. Small ranges are finished by
 * insertion sort, and the result is copied back. Keys are compared together with their original
 * index, so no two entries ever tie.
 */
using System;

namespace Ralnedex.Table
{
	public class Sorting
	{
		/// <summary>
		/// Ranges where ir - l &lt; M, that is of seven or fewer elements, are finished by
		/// insertion sort rather than partitioned further.
		/// </summary>
		private const int M = 7;
		/// <summary>
		/// Capacity of the pending-range stack: istack uses slots 1 to NSTACK as (l, ir) pairs, so
		/// at most 25 ranges can wait at once before the sorts throw.
		/// </summary>
		private const int NSTACK = 50;
		 
		/**Sort a float array and sort a second array accordingly.**/
		public static void SortFloats(float[] inarr, int[] inbrr, bool checkPreSort)     
		{
			// An empty, one-element or already nondecreasing array returns here whatever
			// checkPreSort says, leaving inbrr as the caller passed it.
			if(PreSorted(inarr))
			{ return ; }

			int n, i, j, k, l, ir;
			float a, t;
			int tempIndex;
			int b, tb;
			int[] istack = null;
			int jstack = 0;
			// l and ir bound the range being worked on, in 1-based positions of the working
			// copies; the first range is 1..n, the whole array.
			ir = n = inarr.Length;
			l = 1;

			// A nonincreasing array only needs reversing: inarr and inbrr are swapped end to end
			// in step, and the middle element of an odd length stays put. On this path equal
			// values come out in reverse of their input order.
			if (checkPreSort && PreRevSorted(inarr))
			{
				for (j = 0; j < n / 2; j++)
				{
					t = inarr[j];
					inarr[j] = inarr[n - 1 - j];
					inarr[n - 1 - j] = t;

					if (inbrr != null)
					{
						tb = inbrr[j];
						inbrr[j] = inbrr[n - 1 - j];
						inbrr[n - 1 - j] = tb;
					}

				}
				return;
			}
		
			if (n == 0)
			{ return ; }
			// The working copies are one slot longer so positions run 1..n; slot 0 is never read,
			// since the insertion loop stops at i >= 1.
			float[]arr = new float[n + 1]; 
			int[]brr = new int[n + 1]; 
			/**deal with NaN**/
			int nanCnt = 0;
			// Each key is copied with its original index in brr. NaN compares false with
			// everything, so it is stored as negative infinity, giving it a fixed place at the low
			// end, and counted in nanCnt.
			for (i = 0; i < n; i++)
			{
				arr[i + 1] = inarr[i];
				if (System.Single.IsNaN(arr[i + 1]))
				{ nanCnt++; arr[i + 1] = System.Single.NegativeInfinity; }
				brr[i + 1] = i;
			}


			// Pending ranges are stored as pairs: istack[jstack - 1] is the left end and
			// istack[jstack] the right end, and jstack counts the used slots.
			istack = new int[NSTACK + 1];
			for (;;)
			{
				if (ir - l < M)
				{
					// Straight insertion sort over l..ir. Keys are compared as (value, original
					// index) pairs, so no two entries tie and equal values keep their input order.
					for (j = l + 1; j <= ir; j++)
					{
						a = arr[j];
						b = brr[j];

						for (i = j - 1; i >= 1; i--)
						{
							if (arr[i] < a ||
							   (arr[i] == a && brr[i] < b))
							{ break; }

							arr[i + 1] = arr[i];
							brr[i + 1] = brr[i];

						}

						arr[i + 1] = a;
						brr[i + 1] = b;
					}

					// With no pending ranges the whole array is in order and is copied back to
					// inarr. When inbrr is given, it receives for each position the original index
					// of the value now there; for example, input {3, 1, 2} gives inarr {1, 2, 3}
					// and inbrr {1, 2, 0}.
					if (jstack == 0)
					{
						istack = null;
						for (i = 0; i < n; i++)
						{ 
							inarr[i] = arr[i + 1];
							// NaN and negative infinity sort together at the front; the first
							// nanCnt negative-infinity entries met are written back as NaN, which
							// restores the number of NaNs.
							if (inarr[i] == System.Single.NegativeInfinity && nanCnt > 0)
							{ inarr[i] = System.Single.NaN; nanCnt--; }
							if (inbrr != null)
							{ inbrr[i] = brr[i + 1]; }
						}
						arr = null; brr = null;
						return ; 
					}
					// Pop the next pending range and continue with it.
					ir = istack[jstack];
					l = istack[jstack - 1];
					jstack = jstack - 2;
				}
				else
				{ 
					// Median of three: the middle element is moved to l + 1, and the compare-swaps
					// below order arr[l + 1], arr[l], arr[ir] so that arr[l] holds the median. For
					// keys 5 at l, 9 at the middle and 1 at ir, the 9 goes to l + 1 and swaps with
					// the 1 at ir, and 5 stays at l as the pivot.
					k = (l + ir) >> 1;
					t = arr[k]; arr[k] = arr[l + 1]; arr[l + 1] = t; 
					tempIndex = brr[k]; brr[k] = brr[l + 1]; brr[l + 1] = tempIndex; 

					if (arr[l + 1] > arr[ir] ||
					   (arr[l + 1] == arr[ir] && brr[l + 1] > brr[ir]))
					{ 
						t = arr[l + 1]; arr[l + 1] = arr[ir]; arr[ir] = t;
						tempIndex = brr[l + 1]; brr[l + 1] = brr[ir]; brr[ir] = tempIndex; 
					}
					if (arr[l] > arr[ir] ||
					   (arr[l] == arr[ir] && brr[l] > brr[ir]))
					{  
						t = arr[l]; arr[l] = arr[ir]; arr[ir] = t;
						tempIndex = brr[l]; brr[l] = brr[ir]; brr[ir] = tempIndex; 
					}
					if (arr[l + 1] > arr[l] ||
					   (arr[l + 1] == arr[l] && brr[l + 1] > brr[l]))
					{  
						t = arr[l + 1]; arr[l + 1] = arr[l]; arr[l] = t;
						tempIndex = brr[l + 1]; brr[l + 1] = brr[l]; brr[l] = tempIndex; 
					}
					// Partition around pivot a at arr[l]. The ordered ends act as sentinels:
					// arr[ir] is not below the pivot and stops the i scan, and arr[l] equals it
					// and stops the j scan, so neither scan needs a bounds check.
					i = l + 1; 
					j = ir;
					a = arr[l];
					b = brr[l];
					for (;;)
					{ 
						do
						{ i++; }
						while (arr[i] < a ||
							  (arr[i] == a && brr[i] < b));

						do
						{ j--; }
						while (arr[j] > a ||
							  (arr[j] == a && brr[j] > b));
						// Once the scans cross, positions l + 1..j hold smaller keys and positions
						// i..ir hold larger ones.
						if ( j < i) { break; }
						t = arr[i]; arr[i] = arr[j]; arr[j] = t;
						tempIndex = brr[i]; brr[i] = brr[j]; brr[j] = tempIndex; 
					} 
					// The pivot goes to position j, its final place, and the old arr[j] moves into
					// slot l.
					arr[l] = arr[j]; 
					arr[j] = a; 
					brr[l] = brr[j]; 
					brr[j] = b; 

					jstack = jstack + 2;

					// jstack above NSTACK means more than 25 pending ranges; the method throws,
					// and inarr and inbrr are left untouched because only the working copies have
					// changed.
					if (jstack > NSTACK) { throw new Exception("NSTACK too small in sort2"); }
					// Push the larger part and loop on the smaller one: the right part i..ir has
					// ir - i + 1 entries and the left part l..j - 1 has j - l. With l = 1, j = 4,
					// i = 5 and ir = 20, the right part of 16 is pushed and work goes on at 1..3.
					// Handling the smaller part first keeps the stack shallow.
					if (ir - i + 1 >= j - l)
					{
						istack[jstack] = ir;
						istack[jstack - 1] = i;
						ir = j - 1;
					}
					else
					{
						istack[jstack] = j - 1;
						istack[jstack - 1] = l;
						l = i;
					}
				}
			}

		}
		/**Sort an int array and sort a second array accordingly.**/
		public static void SortInts(int[] inarr, int[] inbrr, bool checkPreSort)
		{
			// Same algorithm as SortFloats on int keys; there is no NaN case, so keys are copied
			// unchanged.
			if(PreSorted(inarr))
			{ return ; }

			int n, i, j, k, l, ir, a, t, tempIndex;
			int b, tb;
			int[] istack = null;
			int jstack = 0;
			ir = n = inarr.Length;
			l = 1;

			// A nonincreasing array is reversed in place, together with inbrr when given, instead
			// of being sorted.
			if (checkPreSort && PreRevSorted(inarr))
			{
				for (j = 0; j < n / 2; j++)
				{
					t = inarr[j];
					inarr[j] = inarr[n - 1 - j];
					inarr[n - 1 - j] = t;

					if (inbrr != null)
					{
						tb = inbrr[j];
						inbrr[j] = inbrr[n - 1 - j];
						inbrr[n - 1 - j] = tb;
					}

				}
				return;
			}

			if (n == 0)
			{ return ; }
			int[] arr = new int[n + 1]; 
			int[] brr = new int[n + 1]; 

			for (i = 0; i < n; i++)
			{ arr[i + 1] = inarr[i]; brr[i + 1] = i; }

			istack = new int[NSTACK + 1] ;
			for (;;)
			{
				// Ranges of up to seven entries are insertion sorted, comparing (value, original
				// index) so that equal ints keep their input order.
				if (ir - l < M)
				{
					for (j = l + 1; j <= ir; j++)
					{
						a = arr[j];
						b = brr[j];

						for (i = j - 1; i >= 1; i--)
						{
							if (arr[i] < a ||
								(arr[i] == a && brr[i] < b))
							{ break; }

							arr[i + 1] = arr[i];
							brr[i + 1] = brr[i];

						}

						arr[i + 1] = a;
						brr[i + 1] = b;
					}

					// Stack empty: copy the result back; inbrr receives the original index of each
					// sorted value.
					if (jstack == 0)
					{
						istack = null;
						for (i = 0; i < n; i++)
						{ 
							inarr[i] = arr[i + 1];
							if (inbrr != null)
							{ inbrr[i] = brr[i + 1]; }
						}
						arr = null; brr = null;
						return ; 
					}
					ir = istack[jstack];
					l = istack[jstack - 1];
					jstack = jstack - 2;
				}
				else
				{ 
					// The middle element goes to l + 1, then three compare-swaps leave the median
					// of arr[l + 1], arr[l] and arr[ir] at l as the pivot.
					k = (l + ir) >> 1;
					t = arr[k]; arr[k] = arr[l + 1]; arr[l + 1] = t; 
					tempIndex = brr[k]; brr[k] = brr[l + 1]; brr[l + 1] = tempIndex; 

					if (arr[l + 1] > arr[ir] ||
						(arr[l + 1] == arr[ir] && brr[l + 1] > brr[ir]))
					{ 
						t = arr[l + 1]; arr[l + 1] = arr[ir]; arr[ir] = t;
						tempIndex = brr[l + 1]; brr[l + 1] = brr[ir]; brr[ir] = tempIndex; 
					}
					if (arr[l] > arr[ir] ||
						(arr[l] == arr[ir] && brr[l] > brr[ir]))
					{  
						t = arr[l]; arr[l] = arr[ir]; arr[ir] = t;
						tempIndex = brr[l]; brr[l] = brr[ir]; brr[ir] = tempIndex; 
					}
					if (arr[l + 1] > arr[l] ||
						(arr[l + 1] == arr[l] && brr[l + 1] > brr[l]))
					{  
						t = arr[l + 1]; arr[l + 1] = arr[l]; arr[l] = t;
						tempIndex = brr[l + 1]; brr[l + 1] = brr[l]; brr[l] = tempIndex; 
					}
					i = l + 1; 
					j = ir;
					a = arr[l];
					b = brr[l];
					for (;;)
					{ 
						do
						{ i++; }
						while (arr[i] < a ||
							(arr[i] == a && brr[i] < b));

						do
						{ j--; }
						while (arr[j] > a ||
							(arr[j] == a && brr[j] > b));
						if ( j < i) { break; }
						t = arr[i]; arr[i] = arr[j]; arr[j] = t;
						tempIndex = brr[i]; brr[i] = brr[j]; brr[j] = tempIndex; 
					} 
					arr[l] = arr[j]; 
					arr[j] = a; 
					brr[l] = brr[j]; 
					brr[j] = b; 

					jstack = jstack + 2;

					if (jstack > NSTACK) { throw new Exception("NSTACK too small in sort2"); }
					// Keep the larger part on the stack and continue with the smaller one.
					if (ir - i + 1 >= j - l)
					{
						istack[jstack] = ir;
						istack[jstack - 1] = i;
						ir = j - 1;
					}
					else
					{
						istack[jstack] = j - 1;
						istack[jstack - 1] = l;
						l = i;
					}
				}
			}
		}
		/**Sort a string array and sort a second array accordingly.**/
		public static void SortStrings(string[] inarr, int[] inbrr, bool checkPreSort)     
		{
			// Same scheme for strings, ordered by String.CompareTo, which compares using the
			// current culture.
			if(PreSorted(inarr))
			{ return ; }

			int n, i, j, k, l, ir, tempIndex;
			string a, t;
			int b, tb;
			int[] istack = null;
			int jstack = 0;
			ir = n = inarr.Length;
			l = 1;

			if (checkPreSort && PreRevSorted(inarr))
			{
				for (j = 0; j < n / 2; j++)
				{
					a = inarr[j];
					inarr[j] = inarr[n - 1 - j];
					inarr[n - 1 - j] = a;

					if (inbrr != null)
					{
						tb = inbrr[j];
						inbrr[j] = inbrr[n - 1 - j];
						inbrr[n - 1 - j] = tb;
					}

				}
				return;
			}

			if (n == 0)
			{ return ; }
			// Strings are copied as references, and brr records each one's input position.
			string[] arr = new string[n + 1]; 
			int[] brr = new int[n + 1]; 
			
			for (i = 0; i < n; i++)
			{
				arr[i + 1] = inarr[i];
				brr[i + 1] = i;
			}


			istack = new int[NSTACK + 1];
			for (;;)
			{
				if (ir - l < M)
				{
					for (j = l + 1; j <= ir; j++)
					{
						a = arr[j];
						b = brr[j];

						for (i = j - 1; i >= 1; i--)
						{
							// Strings that are equal per CompareTo keep their input order through
							// the original index in brr.
							if (arr[i].CompareTo(a) < 0 ||
								(arr[i].CompareTo(a) == 0 && brr[i] < b))
							{ break; }

							arr[i + 1] = arr[i];
							brr[i + 1] = brr[i];

						}

						arr[i + 1] = a;
						brr[i + 1] = b;
					}

					// No pending ranges: write back the sorted strings and, when inbrr is given,
					// their original indices.
					if (jstack == 0)
					{
						istack = null;
						for (i = 0; i < n; i++)
						{ 
							inarr[i] = arr[i + 1];
							if (inbrr != null)
							{ inbrr[i] = brr[i + 1]; }
						}
						arr = null; brr = null;
						return ; 
					}
					ir = istack[jstack];
					l = istack[jstack - 1];
					jstack = jstack - 2;
				}
				else
				{ 
					// Pivot choice as in SortFloats: the median of the two ends and the middle,
					// left at arr[l].
					k = (l + ir) >> 1;
					a = arr[k]; arr[k] = arr[l + 1]; arr[l + 1] = a; 
					tempIndex = brr[k]; brr[k] = brr[l + 1]; brr[l + 1] = tempIndex; 

					if (arr[l + 1].CompareTo(arr[ir]) > 0 ||
						(arr[l + 1].CompareTo(arr[ir]) == 0 && brr[l + 1] > brr[ir]))
					{ 
						a = arr[l + 1]; arr[l + 1] = arr[ir]; arr[ir] = a;
						tempIndex = brr[l + 1]; brr[l + 1] = brr[ir]; brr[ir] = tempIndex; 
					}
					if (arr[l].CompareTo(arr[ir]) > 0 ||
						(arr[l].CompareTo(arr[ir]) == 0 && brr[l] > brr[ir]))
					{  
						a = arr[l]; arr[l] = arr[ir]; arr[ir] = a;
						tempIndex = brr[l]; brr[l] = brr[ir]; brr[ir] = tempIndex; 
					}
					if (arr[l + 1].CompareTo(arr[l]) > 0 ||
						(arr[l + 1].CompareTo(arr[l]) == 0 && brr[l + 1] > brr[l]))
					{  
						a = arr[l + 1]; arr[l + 1] = arr[l]; arr[l] = a;
						tempIndex = brr[l + 1]; brr[l + 1] = brr[l]; brr[l] = tempIndex; 
					}
					i = l + 1; 
					j = ir;
					a = arr[l];
					b = brr[l];
					// The i scan stops at arr[ir] and the j scan at the pivot in arr[l], so both
					// stay inside l..ir.
					for (;;)
					{ 
						do
						{ i++; }
						while (arr[i].CompareTo(a) < 0 ||
							(arr[i].CompareTo(a) == 0 && brr[i] < b));

						do
						{ j--; }
						while (arr[j].CompareTo(a) > 0 ||
							(arr[j].CompareTo(a) == 0 && brr[j] > b));
						if ( j < i) { break; }
						t = arr[i]; arr[i] = arr[j]; arr[j] = t;
						tempIndex = brr[i]; brr[i] = brr[j]; brr[j] = tempIndex; 
					} 
					arr[l] = arr[j]; 
					arr[j] = a; 
					brr[l] = brr[j]; 
					brr[j] = b; 

					jstack = jstack + 2;

					if (jstack > NSTACK) { throw new Exception("NSTACK too small in sort2"); }
					// The larger part goes on the stack, and the smaller is sorted next.
					if (ir - i + 1 >= j - l)
					{
						istack[jstack] = ir;
						istack[jstack - 1] = i;
						ir = j - 1;
					}
					else
					{
						istack[jstack] = j - 1;
						istack[jstack - 1] = l;
						l = i;
					}
				}
			}

		}
		/**Sort a float array in descending order and sort a second array accordingly.**/
		public static void SortFloatsDown(float[] inarr, int[] inbrr, bool checkPreSort)     
		{
			// Descending float sort: an already nonincreasing array returns at once, and with
			// checkPreSort a nondecreasing one is reversed. NaN is mapped to negative infinity as
			// in SortFloats, so here it ends up at the back.
			if(PreRevSorted(inarr))
			{ return ; }

			int n, i, j, k, l, ir;
			float a, t;
			int tempIndex;
			int b, tb;
			int[] istack = null;
			int jstack = 0;
			ir = n = inarr.Length;
			l = 1;

			if (checkPreSort && PreSorted(inarr))
			{
				for (j = 0; j < n / 2; j++)
				{
					t = inarr[j];
					inarr[j] = inarr[n - 1 - j];
					inarr[n - 1 - j] = t;

					if (inbrr != null)
					{
						tb = inbrr[j];
						inbrr[j] = inbrr[n - 1 - j];
						inbrr[n - 1 - j] = tb;
					}

				}
				return;
			}

			if (n == 0)
			{ return ; }
			float[]arr = new float[n + 1]; 
			int[]brr = new int[n + 1]; 
			/**deal with NaN**/
			int nanCnt = 0;
			// Keys and original indices go into 1-based copies; NaN is stored as negative infinity
			// and counted.
			for (i = 0; i < n; i++)
			{
				arr[i + 1] = inarr[i];
				if (System.Single.IsNaN(arr[i + 1]))
				{ nanCnt++; arr[i + 1] = System.Single.NegativeInfinity; }
				brr[i + 1] = i;
			}


			istack = new int[NSTACK + 1];
			for (;;)
			{
				if (ir - l < M)
				{
					for (j = l + 1; j <= ir; j++)
					{
						a = arr[j];
						b = brr[j];

						for (i = j - 1; i >= 1; i--)
						{
							// The comparisons are mirrored: larger values come first, while equal
							// values still keep ascending original index.
							if (arr[i] > a ||
							   (arr[i] == a && brr[i] < b))
							{ break; }

							arr[i + 1] = arr[i];
							brr[i + 1] = brr[i];

						}

						arr[i + 1] = a;
						brr[i + 1] = b;
					}

					if (jstack == 0)
					{
						istack = null;
						for (i = 0; i < n; i++)
						{ 
							inarr[i] = arr[i + 1];
							// The first nanCnt negative-infinity entries met, which all lie at the
							// tail, become NaN again.
							if (inarr[i] == System.Single.NegativeInfinity && nanCnt > 0)
							{ inarr[i] = System.Single.NaN; nanCnt--; }
							if (inbrr != null)
							{ inbrr[i] = brr[i + 1]; }
						}
						arr = null; brr = null;
						return ; 
					}
					ir = istack[jstack];
					l = istack[jstack - 1];
					jstack = jstack - 2;
				}
				else
				{ 
					// Median of three with mirrored comparisons: afterwards arr[l + 1] >= arr[l]
					// >= arr[ir], so the pivot at l is again the median.
					k = (l + ir) >> 1;
					t = arr[k]; arr[k] = arr[l + 1]; arr[l + 1] = t; 
					tempIndex = brr[k]; brr[k] = brr[l + 1]; brr[l + 1] = tempIndex; 

					if (arr[l + 1] < arr[ir] ||
					   (arr[l + 1] == arr[ir] && brr[l + 1] > brr[ir]))
					{ 
						t = arr[l + 1]; arr[l + 1] = arr[ir]; arr[ir] = t;
						tempIndex = brr[l + 1]; brr[l + 1] = brr[ir]; brr[ir] = tempIndex; 
					}
					if (arr[l] < arr[ir] ||
					   (arr[l] == arr[ir] && brr[l] > brr[ir]))
					{  
						t = arr[l]; arr[l] = arr[ir]; arr[ir] = t;
						tempIndex = brr[l]; brr[l] = brr[ir]; brr[ir] = tempIndex; 
					}
					if (arr[l + 1] < arr[l] ||
					   (arr[l + 1] == arr[l] && brr[l + 1] > brr[l]))
					{  
						t = arr[l + 1]; arr[l + 1] = arr[l]; arr[l] = t;
						tempIndex = brr[l + 1]; brr[l + 1] = brr[l]; brr[l] = tempIndex; 
					}
					i = l + 1; 
					j = ir;
					a = arr[l];
					b = brr[l];
					for (;;)
					{ 
						do
						{ i++; }
						while (arr[i] > a ||
							  (arr[i] == a && brr[i] < b));

						do
						{ j--; }
						while (arr[j] < a ||
							  (arr[j] == a && brr[j] > b));
						if ( j < i) { break; }
						t = arr[i]; arr[i] = arr[j]; arr[j] = t;
						tempIndex = brr[i]; brr[i] = brr[j]; brr[j] = tempIndex; 
					} 
					arr[l] = arr[j]; 
					arr[j] = a; 
					brr[l] = brr[j]; 
					brr[j] = b; 

					jstack = jstack + 2;

					if (jstack > NSTACK) { throw new Exception("NSTACK too small in sort2"); }
					// Push the larger part and continue with the smaller one.
					if (ir - i + 1 >= j - l)
					{
						istack[jstack] = ir;
						istack[jstack - 1] = i;
						ir = j - 1;
					}
					else
					{
						istack[jstack] = j - 1;
						istack[jstack - 1] = l;
						l = i;
					}
				}
			}

		}
		/**is an int array sorted?**/
		public static bool PreSorted(int[] arr)
		{
			// Returns false at the first pair where a value exceeds its successor; an empty or
			// one-element array counts as sorted.
			for (int i = 0; i < arr.Length - 1; i++)
			{
				if (arr[i] > arr[i + 1])
				{ return false; }
			}

			return true;
		}
		/**is an int array sorted in descending order?**/
		public static bool PreRevSorted(int[] arr)
		{
			// Mirror check that fails at the first pair that rises, so an array of equal values
			// passes both this and PreSorted.
			for (int i = 0; i < arr.Length - 1; i++)
			{
				if (arr[i] < arr[i + 1])
				{ return false; }
			}

			return true;
		}
		/**is a float array sorted?**/
		public static bool PreSorted(float[] arr)
		{
			// NaN is compared as negative infinity, the place SortFloats gives it.
			for (int i = 0; i < arr.Length - 1; i++)
			{
				float x = System.Single.IsNaN(arr[i]) ? System.Single.NegativeInfinity : arr[i];
				float y = System.Single.IsNaN(arr[i + 1]) ? System.Single.NegativeInfinity : arr[i + 1];
				if (x > y)
				{ return false; }
			}

			return true;
		}
		/**is a float array sorted in descending order?**/
		public static bool PreRevSorted(float[] arr)
		{
			// Uses the same NaN mapping as PreSorted(float[]), so a trailing NaN does not stop an
			// array counting as nonincreasing.
			for (int i = 0; i < arr.Length - 1; i++)
			{
				float x = System.Single.IsNaN(arr[i]) ? System.Single.NegativeInfinity : arr[i];
				float y = System.Single.IsNaN(arr[i + 1]) ? System.Single.NegativeInfinity : arr[i + 1];
				if (x < y)
				{ return false; }
			}

			return true;
		}
		/**is a string array sorted?**/
		public static bool PreSorted(string[] arr)
		{
			for (int i = 0; i < arr.Length - 1; i++)
			{
				// Uses the same String.CompareTo order as the string sorts, so an array this
				// accepts needs no sorting.
				if (arr[i].CompareTo(arr[i + 1]) > 0)
				{ return false; }
			}

			return true;
		}
		/**is a string array sorted in descending order?**/
		public static bool PreRevSorted(string[] arr)
		{
			for (int i = 0; i < arr.Length - 1; i++)
			{
				// Descending check with CompareTo; equal neighbours pass.
				if (arr[i].CompareTo(arr[i + 1]) < 0)
				{ return false; }
			}

			return true;
		}
		/**Sort an int array in descending order and sort a second array accordingly.**/
		public static void SortIntsDown(int[] inarr, int[] inbrr, bool checkPreSort)     
		{
			// Descending int sort mirroring SortInts: nonincreasing input returns at once,
			// nondecreasing input is reversed when checkPreSort is set, and anything else is
			// quicksorted.
			if(PreRevSorted(inarr))
			{ return ; }

			int n, i, j, k, l, ir, a, t, tempIndex;
			int b, tb;
			int[] istack = null;
			int jstack = 0;
			ir = n = inarr.Length;
			l = 1;

			if (checkPreSort && PreSorted(inarr))
			{
				for (j = 0; j < n / 2; j++)
				{
					t = inarr[j];
					inarr[j] = inarr[n - 1 - j];
					inarr[n - 1 - j] = t;

					if (inbrr != null)
					{
						tb = inbrr[j];
						inbrr[j] = inbrr[n - 1 - j];
						inbrr[n - 1 - j] = tb;
					}

				}
				return;
			}

			if (n == 0)
			{ return ; }
			int[] arr = new int[n + 1]; 
			int[] brr = new int[n + 1]; 

			for (i = 0; i < n; i++)
			{ arr[i + 1] = inarr[i]; brr[i + 1] = i; }

			istack = new int[NSTACK + 1] ;
			for (;;)
			{
				if (ir - l < M)
				{
					for (j = l + 1; j <= ir; j++)
					{
						a = arr[j];
						b = brr[j];

						for (i = j - 1; i >= 1; i--)
						{
							// Insertion step with a mirrored comparison: it stops at a larger
							// value, or at an equal one from an earlier input position.
							if (arr[i] > a ||
								(arr[i] == a && brr[i] < b))
							{ break; }

							arr[i + 1] = arr[i];
							brr[i + 1] = brr[i];

						}

						arr[i + 1] = a;
						brr[i + 1] = b;
					}

					// Stack empty: copy the result back, with original indices written into inbrr
					// when it is given.
					if (jstack == 0)
					{
						istack = null;
						for (i = 0; i < n; i++)
						{ 
							inarr[i] = arr[i + 1];
							if (inbrr != null)
							{ inbrr[i] = brr[i + 1]; }
						}
						arr = null; brr = null;
						return ; 
					}
					ir = istack[jstack];
					l = istack[jstack - 1];
					jstack = jstack - 2;
				}
				else
				{ 
					k = (l + ir) >> 1;
					t = arr[k]; arr[k] = arr[l + 1]; arr[l + 1] = t; 
					tempIndex = brr[k]; brr[k] = brr[l + 1]; brr[l + 1] = tempIndex; 

					// These swaps leave arr[l + 1] >= arr[l] >= arr[ir], so arr[l] is the median
					// pivot.
					if (arr[l + 1] < arr[ir] ||
						(arr[l + 1] == arr[ir] && brr[l + 1] > brr[ir]))
					{ 
						t = arr[l + 1]; arr[l + 1] = arr[ir]; arr[ir] = t;
						tempIndex = brr[l + 1]; brr[l + 1] = brr[ir]; brr[ir] = tempIndex; 
					}
					if (arr[l] < arr[ir] ||
						(arr[l] == arr[ir] && brr[l] > brr[ir]))
					{  
						t = arr[l]; arr[l] = arr[ir]; arr[ir] = t;
						tempIndex = brr[l]; brr[l] = brr[ir]; brr[ir] = tempIndex; 
					}
					if (arr[l + 1] < arr[l] ||
						(arr[l + 1] == arr[l] && brr[l + 1] > brr[l]))
					{  
						t = arr[l + 1]; arr[l + 1] = arr[l]; arr[l] = t;
						tempIndex = brr[l + 1]; brr[l + 1] = brr[l]; brr[l] = tempIndex; 
					}
					i = l + 1; 
					j = ir;
					a = arr[l];
					b = brr[l];
					for (;;)
					{ 
						do
						{ i++; }
						while (arr[i] > a ||
							(arr[i] == a && brr[i] < b));

						do
						{ j--; }
						while (arr[j] < a ||
							(arr[j] == a && brr[j] > b));
						if ( j < i) { break; }
						t = arr[i]; arr[i] = arr[j]; arr[j] = t;
						tempIndex = brr[i]; brr[i] = brr[j]; brr[j] = tempIndex; 
					} 
					arr[l] = arr[j]; 
					arr[j] = a; 
					brr[l] = brr[j]; 
					brr[j] = b; 

					jstack = jstack + 2;

					// Too many pending ranges: the method throws before the caller's arrays are
					// touched.
					if (jstack > NSTACK) { throw new Exception("NSTACK too small in sort2");}
					if (ir - i + 1 >= j - l)
					{
						istack[jstack] = ir;
						istack[jstack - 1] = i;
						ir = j - 1;
					}
					else
					{
						istack[jstack] = j - 1;
						istack[jstack - 1] = l;
						l = i;
					}
				}
			}
		}
		/**Sort a string array in descending order and sort a second array accordingly.**/
		public static void SortStringsDown(string[] inarr, int[] inbrr, bool checkPreSort)     
		{
			// Descending string sort by String.CompareTo. Unlike the other sorts, ties here are
			// broken by descending original index, so equal strings come out in reverse input
			// order, the same order the reversal path gives.
			if(PreRevSorted(inarr))
			{ return ; }

			int n, i, j, k, l, ir, tempIndex;
			string a, t;
			int b, tb;
			int[] istack = null;
			int jstack = 0;
			ir = n = inarr.Length;
			l = 1;

			if (checkPreSort && PreSorted(inarr))
			{
				for (j = 0; j < n / 2; j++)
				{
					a = inarr[j];
					inarr[j] = inarr[n - 1 - j];
					inarr[n - 1 - j] = a;

					if (inbrr != null)
					{
						tb = inbrr[j];
						inbrr[j] = inbrr[n - 1 - j];
						inbrr[n - 1 - j] = tb;
					}

				}
				return;
			}

			if (n == 0)
			{ return ; }
			string[] arr = new string[n + 1]; 
			int[] brr = new int[n + 1]; 
			
			for (i = 0; i < n; i++)
			{
				arr[i + 1] = inarr[i];
				brr[i + 1] = i;
			}

			istack = new int[NSTACK + 1];
			for (;;)
			{
				if (ir - l < M)
				{
					for (j = l + 1; j <= ir; j++)
					{
						a = arr[j];
						b = brr[j];

						for (i = j - 1; i >= 1; i--)
						{
							// Stop at a larger string, or at an equal one with a higher original
							// index.
							if (arr[i].CompareTo(a) > 0 ||
								(arr[i].CompareTo(a) == 0 && brr[i] > b))
							{ break; }

							arr[i + 1] = arr[i];
							brr[i + 1] = brr[i];

						}

						arr[i + 1] = a;
						brr[i + 1] = b;
					}

					if (jstack == 0)
					{
						istack = null;
						for (i = 0; i < n; i++)
						{ 
							inarr[i] = arr[i + 1];
							if (inbrr != null)
							{ inbrr[i] = brr[i + 1]; }
						}
						arr = null; brr = null;
						return ; 
					}
					ir = istack[jstack];
					l = istack[jstack - 1];
					jstack = jstack - 2;
				}
				else
				{ 
					k = (l + ir) >> 1;
					a = arr[k]; arr[k] = arr[l + 1]; arr[l + 1] = a; 
					tempIndex = brr[k]; brr[k] = brr[l + 1]; brr[l + 1] = tempIndex; 

					// The index tie-break is reversed here too, which keeps the partition
					// consistent with the insertion step.
					if (arr[l + 1].CompareTo(arr[ir]) < 0 ||
						(arr[l + 1].CompareTo(arr[ir]) == 0 && brr[l + 1] < brr[ir]))
					{ 
						a = arr[l + 1]; arr[l + 1] = arr[ir]; arr[ir] = a;
						tempIndex = brr[l + 1]; brr[l + 1] = brr[ir]; brr[ir] = tempIndex; 
					}
					if (arr[l].CompareTo(arr[ir]) < 0 ||
						(arr[l].CompareTo(arr[ir]) == 0 && brr[l] < brr[ir]))
					{  
						a = arr[l]; arr[l] = arr[ir]; arr[ir] = a;
						tempIndex = brr[l]; brr[l] = brr[ir]; brr[ir] = tempIndex; 
					}
					if (arr[l + 1].CompareTo(arr[l]) < 0 ||
						(arr[l + 1].CompareTo(arr[l]) == 0 && brr[l + 1] < brr[l]))
					{  
						a = arr[l + 1]; arr[l + 1] = arr[l]; arr[l] = a;
						tempIndex = brr[l + 1]; brr[l + 1] = brr[l]; brr[l] = tempIndex; 
					}
					i = l + 1; 
					j = ir;
					a = arr[l];
					b = brr[l];
					for (;;)
					{ 
						do
						{ i++; }
						// i passes larger strings and equal ones with a higher index; j passes
						// smaller strings and equal ones with a lower index.
						while (arr[i].CompareTo(a) > 0 ||
							(arr[i].CompareTo(a) == 0 && brr[i] > b));

						do
						{ j--; }
						while (arr[j].CompareTo(a) < 0 ||
							(arr[j].CompareTo(a) == 0 && brr[j] < b));
						if ( j < i) { break; }
						t = arr[i]; arr[i] = arr[j]; arr[j] = t;
						tempIndex = brr[i]; brr[i] = brr[j]; brr[j] = tempIndex; 
					} 
					arr[l] = arr[j]; 
					arr[j] = a; 
					brr[l] = brr[j]; 
					brr[j] = b; 

					jstack = jstack + 2;

					if (jstack > NSTACK) { throw new Exception("NSTACK too small in sort2"); }
					// Push the larger part and continue with the smaller one.
					if (ir - i + 1 >= j - l)
					{
						istack[jstack] = ir;
						istack[jstack - 1] = i;
						ir = j - 1;
					}
					else
					{
						istack[jstack] = j - 1;
						istack[jstack - 1] = l;
						l = i;
					}
				}
			}

		}

	}
}
