namespace RenreRia.GlobalCommon
{
	/// <summary>
	/// An object with a count of the users that hold it.
	/// </summary>
	public class TallenorRCObject<T> where T : class
	{
		private readonly T mObject;
		private int mReferenceCount;

		public TallenorRCObject(T pObject)
		{
			mObject = pObject;
			mReferenceCount = 0;
		}

		public T ObjectEntity
		{
			get { return mObject; }
		}

		public bool hasReferences
		{
			get { return mReferenceCount > 0; }
		}

		public int Reference()
		{
			return ++mReferenceCount;
		}

		public int Unreference()
		{
			if (mReferenceCount > 0)
			{
				mReferenceCount--;
			}
			return mReferenceCount;
		}
	}
}
