using System;
using ElleLix.Scripting;

namespace ElleLix.QuickScript.Runtime
{
  /// <summary>
  /// These helpers rank qualities by their numeric order, so a lower DataQuality value counts as
  /// better here and a higher one as worse.
  /// </summary>
  public class QuickQuality
  {
    /// <summary>
    /// Return the number closer to Good, for example:
    /// if either is Good, return Good,
    /// otherwise return the smaller of the two.
    /// </summary>
    /// <param name="lhQuality">The left-hand quality.</param>
    /// <param name="rhQuality">The right-hand quality.</param>
    /// <returns></returns>
    public static DataQuality BetterQuality(DataQuality lhQuality, DataQuality rhQuality)
    {
      // Ties return the right-hand value, which equals the left one anyway.
      return (lhQuality < rhQuality) ? lhQuality : rhQuality;
    }

    /// <summary>
    /// Determines whether a Quality value is "usable".
    /// </summary>
    /// <param name="quality">The quality.</param>
    /// <returns>
    /// 	<c>true</c> if the specified quality is acceptable; otherwise, <c>false</c>.
    /// </returns>
    public static bool IsAcceptableQuality(DataQuality quality)
    {
      // Every value at or below Uncertain passes, so this depends on Good sorting before
      // Uncertain.
      return quality <= DataQuality.Uncertain;
    }

    /// <summary>
    /// Return the number closer to Bad, for example:
    /// if either is Bad, return Bad,
    /// otherwise return the larger of the two.
    /// </summary>
    /// <param name="lhQuality">The left-hand quality.</param>
    /// <param name="rhQuality">The right-hand quality.</param>
    /// <returns></returns>
    public static DataQuality WorseQuality(DataQuality lhQuality, DataQuality rhQuality)
    {
      // This mirrors BetterQuality, keeping the higher value; when both are equal either one is
      // returned.
      return (lhQuality > rhQuality) ? lhQuality : rhQuality;
    }

    /// <summary>
    /// Applies the OR operator to booleans having associated qualities.
    /// </summary>
    /// <param name="lhValue">if set to <c>true</c> [lh value].</param>
    /// <param name="lhQuality">The lh quality.</param>
    /// <param name="rhValue">if set to <c>true</c> [rh value].</param>
    /// <param name="rhQuality">The rh quality.</param>
    /// <returns></returns>
    public static DataQuality OrQuality(bool lhValue, DataQuality lhQuality, bool rhValue, DataQuality rhQuality)
    {
      // With OR, one True operand decides the result, so only the quality of a True side matters.
      // Two True sides take the better quality, because either one alone proves the result.
      if (lhValue) //OR with True
      {
        if (rhValue) //Both are True
          return BetterQuality(lhQuality, rhQuality); //Either is Good

        //True/No Matter
        return lhQuality; //True OR No Matter = True
      }

      //False/No Matter
      if (rhValue)
      {
        //No Matter/True
        return rhQuality; //No Matter OR True = True
      }

      //False/False
      return WorseQuality(lhQuality, rhQuality); //Both are False
    }

    /// <summary>
    /// Applies the AND operator to booleans having associated qualities.
    /// </summary>
    /// <param name="lhValue">if set to <c>true</c> [lh value].</param>
    /// <param name="lhQuality">The lh quality.</param>
    /// <param name="rhValue">if set to <c>true</c> [rh value].</param>
    /// <param name="rhQuality">The rh quality.</param>
    /// <returns></returns>
    public static DataQuality AndQuality(bool lhValue, DataQuality lhQuality, bool rhValue, DataQuality rhQuality)
    {
      // With AND, a False operand decides the result, so only the quality of a False side matters.
      // Two True sides take the worse quality, because both are needed.
      if (lhValue) //AND with True
      {
        if (rhValue) //Both are True
          return WorseQuality(lhQuality, rhQuality); //Both are Good, or either is Bad, all that matters for AND is Q_Bad

        //True/No Matter
        return rhQuality; //No Matter AND True => No Matter
      }

      // Only the right side is True, so the left False side decides the result and keeps its own
      // quality.
      if (rhValue) //AND with True
      {
        //No Matter/True
        return lhQuality; //No Matter AND True => No Matter
      }

      //False/False
      return BetterQuality(lhQuality, rhQuality);
    }

    /// <summary>
    /// Determines whether all qualities are DataQuality.Good.
    /// </summary>
    /// <returns>
    /// 	<c>true</c> if all qualities are DataQuality.Good; otherwise, <c>false</c>.
    /// </returns>
    public static bool AllGood(params DataQuality[] qualities)
    {
      // An empty argument list yields true.
      foreach (DataQuality quality in qualities)
        if (quality != DataQuality.Good)
          return false;

      return true;
    }

    /// <summary>
    /// Determines whether all qualities are DataQuality.Uncertain.
    /// </summary>
    /// <returns>
    /// 	<c>true</c> if all qualities are DataQuality.Uncertain; otherwise, <c>false</c>.
    /// </returns>
    public static bool AllUncertain(params DataQuality[] qualities)
    {
      // An empty argument list yields true.
      foreach (DataQuality quality in qualities)
        if (quality != DataQuality.Uncertain)
          return false;

      return true;
    }

    /// <summary>
    /// Returns a value indicating whether any one of the provided values is DataQuality.Initializing.
    /// </summary>
    /// <returns>
    /// 	<c>true</c>the one of the provided values is DataQuality.Initializing; otherwise, <c>false</c>.
    /// </returns>
    public static bool AnyInitializing(params DataQuality[] qualities)
    {
      // An empty argument list yields false.
      foreach (DataQuality quality in qualities)
        if (quality == DataQuality.Initializing)
          return true;

      return false;
    }

    /// <summary>
    /// Returns a value indicating whether any one of the provided values is DataQuality.Bad.
    /// </summary>
    /// <returns>
    /// 	<c>true</c>  if any one of the provided values is DataQuality.Bad; otherwise, <c>false</c>.
    /// </returns>
    public static bool AnyBad(params DataQuality[] qualities)
    {
      // An empty argument list yields false.
      foreach (DataQuality quality in qualities)
        if (quality == DataQuality.Bad)
          return true;

      return false;
    }

    /// <summary>
    /// Determines whether all the given objects are usable.
    /// </summary>
    /// <param name="usables">The usables.</param>
    /// <returns>
    /// 	<c>true</c> if all the given objects are usable; otherwise, <c>false</c>.
    /// </returns>
    public static bool AllUsable(params bool[] usables)
    {
      // An empty argument list yields true.
      foreach (bool usable in usables)
        if (usable == false)
          return false;

      return true;
    }

    /// <summary>
    /// Determines whether the specified scriptExchange is usable, a value is both Good AND not NaN.
    /// External references with Uncertain qualities are still fit for reading thus they are acceptable.
    /// </summary>
    /// <param name="scriptExchange">The script exchange.</param>
    /// <param name="index">The index.</param>
    /// <returns>
    /// 	<c>true</c> if [is usable] [the specified script exchange]; otherwise, <c>false</c>.
    /// </returns>
    public static bool IsUsable(IScriptExchange scriptExchange, int index)
    {
      // The quality is checked first, so NaN data is only inspected for acceptable references.
      if (!IsAcceptableQuality(scriptExchange.GetQuality(index)))
        return false;

      ExternalReference externalReference = new ExternalReference(index, scriptExchange);
      bool hasNonDoubleData = false;

      foreach (object data in externalReference)
      {
        if (data is float || data is double)
        {
          if (Double.IsNaN(Convert.ToDouble(data)))
            return false;
        }
        // This flag is set for every element, floating or not, so the scalar check below runs only
        // when the enumeration yields nothing.
        hasNonDoubleData = true;
      }

      if (!hasNonDoubleData)
      {
        // When there are no elements, the single value is checked for NaN instead. Any
        // non-floating value counts as usable.
        object value = externalReference.GetValue();
        if (value is float || value is double)
          return !Double.IsNaN(Convert.ToDouble(value));
      }

      return true;
    }
  }
}
