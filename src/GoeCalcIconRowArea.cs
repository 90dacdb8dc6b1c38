/// <summary>
/// Index ranges of a scrolled icon grid: which icons the visible rows hold, and, when the rows
/// change, which icons leave view and which come into it. Every range is [start, end); a range of
/// -1, -1 is empty.
/// </summary>
public class GoeCalcIconRowArea
{
	/// <summary>
	/// Icons shown when the list stands at pos.
	/// </summary>
	/// <param name="pos">the list's position now</param>
	/// <param name="posOffset">the list's position at the top</param>
	/// <param name="interval">height of one row</param>
	/// <param name="xNum">icons per row</param>
	/// <param name="yNum">rows drawn at once</param>
	/// <param name="total">icons in the list</param>
	public void GetDrawIconIndex(ref int start, ref int end, int pos, int posOffset, int interval, int xNum, int yNum, int total)
	{
		int row = 0;
		if (interval > 0 && pos > posOffset)
		{
			row = (pos - posOffset) / interval;
		}

		start = row * xNum;
		end = start + yNum * xNum;
		if (end > total) end = total;
		if (start > end) start = end;
	}

	/// <summary>
	/// Icons of the old range that the new range no longer holds.
	/// </summary>
	public void GetDeleteIconIndex(ref int start, ref int end, int newStart, int newEnd, int oldStart, int oldEnd)
	{
		GetOutside(ref start, ref end, oldStart, oldEnd, newStart, newEnd);
	}

	/// <summary>
	/// Icons of the new range that the old range did not hold.
	/// </summary>
	public void GetCreateIconIndex(ref int start, ref int end, int newStart, int newEnd, int oldStart, int oldEnd)
	{
		GetOutside(ref start, ref end, newStart, newEnd, oldStart, oldEnd);
	}

	/// <summary>
	/// The part of [aStart, aEnd) outside [bStart, bEnd). When b cuts a on both sides the whole of
	/// a is given, so that deleting and creating stay in step.
	/// </summary>
	private void GetOutside(ref int start, ref int end, int aStart, int aEnd, int bStart, int bEnd)
	{
		start = -1;
		end = -1;

		if (aEnd <= aStart) return;

		if (bEnd <= bStart || bEnd <= aStart || bStart >= aEnd)
		{
			start = aStart;
			end = aEnd;
		}
		else if (aStart < bStart && aEnd <= bEnd)
		{
			start = aStart;
			end = bStart;
		}
		else if (aEnd > bEnd && aStart >= bStart)
		{
			start = bEnd;
			end = aEnd;
		}
		else if (aStart < bStart && aEnd > bEnd)
		{
			start = aStart;
			end = aEnd;
		}
		else if (aStart > bStart && aEnd < bEnd)
		{
			// a lies strictly inside b: b was given whole the other way round, so a is too.
			start = aStart;
			end = aEnd;
		}
	}
}
