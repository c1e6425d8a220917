/*
 * Hands out sequential integer IDs. offset holds the last ID issued, and Create, Create(count) and
 * Reset change it under one lock, so concurrent Create calls do not receive the same ID.
 */
namespace Welbetor.LS.ICM.Util
{
  public class IDGenerator
  {
    private long offset;
    private object lockObject = new object ();

    public IDGenerator()
    {
      Reset();
    }

    public IDGenerator(int startValue)
    {
      Reset(startValue);
    }

    public long CurrentOffset
    {
      get
      {
        return offset;
      }
    }

    /// <summary>
    /// Shows the ID the next Create would return, without reserving it.
    /// </summary>
    public long NextID
    {
      get
      {
        return offset + 1;
      }
    }

    public int Create()
    {
      int NewID = 0;
      lock (lockObject)
      {
        NewID = (int)(offset + 1);
        offset++;
      }

      return NewID;
    }

    /// <summary>
    /// Reserves a block of count IDs and returns the first one. Example: with offset 10, Create(5)
    /// returns 11, IDs 11 to 15 belong to the caller, and the next ID is 16.
    /// </summary>
    public int Create(uint count)
    {
      int NewID = 0;
      lock (lockObject)
      {
        NewID = (int)(offset + 1);
        offset += count;
      }

      return NewID;
    }

    public void Reset()
    {
      Reset(1);
    }

    /// <summary>
    /// Setting offset to startValue minus 1 makes the next Create return startValue; the default
    /// constructor starts at 1.
    /// </summary>
    public void Reset(int startValue)
    {
      lock (lockObject)
      {
        offset = startValue - 1;
      }
    }

    public override string ToString()
    {
      return "Next:" + NextID.ToString();
    }
  }
}
