namespace Symbol.Marshaller
{
	/// <summary>
	/// This is the base class for a set of wrapper classes in order to inteface
	/// the object classes with the existing marshal class.  This is really
	/// just a bunch of wrapper classes to make the existing marshal class
	/// work in a nicer way.
	/// </summary>
	public abstract class Accessor
	{
		/// <summary>
		/// Holds the current index into our marshal class.
		/// </summary>
		protected int m_i;

		/// <summary>
		/// Initializes a new instance of the Accessor class.
		/// </summary>
		/// <param name="i">Position of the accessor.</param>
		public Accessor(int i)
		{
			// The index is stored as given, with no range check. Subclasses only tag it with the
			// type of value it refers to.
			m_i = i;
		}

		/// <summary>
		/// Gets the position of the accessor.
		/// </summary>
		public virtual int i
		{
			get
			{
				// Virtual, so a subclass may supply a different position.
				return m_i;
			}
		}
	}




	/// <summary>
	/// This class is a wrapper around a uint in the marshal object.
	/// </summary>
	public class UintAccessor : Accessor
	{
		/// <summary>
		/// Initializes a new instance of the UintAccessor class.
		/// </summary>
		/// <param name="i">Position of the accessor.</param>
		public UintAccessor(int i) : base(i)
		{}
	}




	/// <summary>
	/// This class is a wrapper around a bool in the marshal object.
	/// </summary>
	public class BoolAccessor : Accessor
	{
		/// <summary>
		/// Initializes a new instance of the BoolAccessor class.
		/// </summary>
		/// <param name="i">Position of the accessor.</param>
		public BoolAccessor(int i) : base(i)
		{}
	}




	/// <summary>
	/// This class is a wrapper around a generice object of any type
	/// in the marshal object.
	/// </summary>
	public class ObjectAccessor : Accessor
	{
		/// <summary>
		/// Initializes a new instance of the ObjectAccessor class.
		/// </summary>
		/// <param name="i">Position of the accessor.</param>
		public ObjectAccessor(int i) : base(i)
		{}
	}




	/// <summary>
	/// This class is a wrapper around a string object in the marshal object.
	/// </summary>
	public class StringObjectAccessor : ObjectAccessor
	{
		/// <summary>
		/// Initializes a new instance of the StringObjectAccessor class.
		/// </summary>
		/// <param name="i">Position of the accessor.</param>
		public StringObjectAccessor(int i) : base(i)
		{}
	}




	/// <summary>
	/// This class is a wrapper around a uint array object in the marshal object.
	/// </summary>
	public class UintObjectAccessor : ObjectAccessor
	{
		/// <summary>
		/// Initializes a new instance of the UintObjectAccessor class.
		/// </summary>
		/// <param name="i">Position of the accessor.</param>
		public UintObjectAccessor(int i) : base(i)
		{}
	}




	/// <summary>
	/// This class is a wrapper around a float array object in the marshal object.
	/// </summary>
	public class FloatObjectAccessor : ObjectAccessor
	{
		/// <summary>
		/// Initializes a new instance of the FloatObjectAccessor class.
		/// </summary>
		/// <param name="i">Position of the accessor.</param>
		public FloatObjectAccessor(int i) : base(i)
		{}
	}

}
