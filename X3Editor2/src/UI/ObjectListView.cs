/*
 * A ListView filled from plain objects: each object is stored in the objects list and, when the
 * filter accepts it or no filter is set, the traits turn it into a ListViewItem whose Tag holds
 * the object. ListItems wraps the base item collection and keeps rows and stored objects in step
 * on add, insert, remove and update, matching objects with the traits' equality comparer or
 * object.Equals. Load replaces all contents, and Reload rebuilds every row from the stored objects
 * with the current filter; both then report the row count to statusBar. ObjectListViewTraits<T>
 * adapts a typed row builder and adds column sorting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using GALRALIX.Data;

namespace GALRALIX.UI
{
	public class ObjectListView : SortableListView
	{
  	IFilter m_filter;
  	ITraits m_traits;
		public IHasRecordCount statusBar;
		/// <summary>
		/// Holds every added object, including ones the filter hid, so its indexes need not match
		/// row indexes.
		/// </summary>
		List<object> m_objects = new List<object>();
  	ListItems m_items;
  	
  	[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]  	
  	public IFilter filter {
  		get {return m_filter;}
  		set {m_filter = value;}
  	}
  	
  	[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  	public ITraits traits {
  		get {return m_traits;}
  		set {
  			m_traits = value;
  			// The traits also become the sort comparer used by SortableListView.Sort.
  			comparerObject = value;
  			// Without a comparer from the traits, matching falls back to object.Equals.
  			Items.equalityComparer = value.equalityComparer ?? StandardEqualityComparer.instance;
  		}
  	}
  	
  	[Browsable(false)]
  	public List<object> objects {get {return m_objects;}}
  	
    /// <summary>
    /// UpdateListItem fills a row from an object; equalityComparer returns 0 when two objects count
    /// as the same, or null to use object.Equals.
    /// </summary>
    public interface ITraits : IComparer
    {
      void UpdateListItem(ListViewItem item, object o);
      System.Collections.IComparer equalityComparer {get;}
    }

    public ObjectListView() {
    	Init();
    }

    public ObjectListView(ITraits traits) {
    	Init();
    	this.traits = traits;
    }

    public ListItems Items {get {return m_items;}}

    void Init() {
    	// ListItems keeps a reference to m_objects, so objects and Items work on the same list.
    	m_items = new ListItems(this, m_objects);
    }

    /// <summary>
    /// Both lists are emptied first; statusBar gets the row count, not the object count, even when
    /// adding throws.
    /// </summary>
    public void Load(IEnumerable items) {
    	Items.Clear();
    	try {
        Items.AddRange(items);
      }
      catch(Exception ex) {
      	throw ex;
      }
      finally {
        if (statusBar != null) {
          statusBar.RecordCount = Items.Count;
        }
      }
    }

    public void Reload() {
      BeginUpdate();
      // A copy is needed because Items.Clear empties the very list being walked.
      List<object> list = new List<object>(objects);
      Items.Clear();
      foreach (object o in list)
        Items.Add(o);
      EndUpdate();
      if (statusBar != null) {
        statusBar.RecordCount = Items.Count;
      }
    }
    
    public class ListItems : IList<ListViewItem>
    {
      ListView.ListViewItemCollection m_items;
      ObjectListView  m_parent;
      List<object>    m_objects;
      internal System.Collections.IComparer equalityComparer = StandardEqualityComparer.instance;
      
      ITraits traits {get {return m_parent.traits;}}
      IFilter filter {get {return m_parent.filter;}}

      class TypedEnumerator : IEnumerator<ListViewItem>
      {
      	IEnumerator m_en;
      	
				public TypedEnumerator(IEnumerator en) {
					m_en = en;
				}

				public ListViewItem Current {
					get {return (ListViewItem)m_en.Current;}
				}

				public void Dispose() {}

        object IEnumerator.Current {
          get {return Current;}
        }

        public bool MoveNext() {
          return m_en.MoveNext();
        }

        public void Reset() {
          m_en.Reset();
        }

      }

      internal ListItems(ObjectListView parent, List<object> objects) {
      	m_parent = parent;
      	m_objects = objects;
      	// The cast reaches the base ListView collection, because ObjectListView.Items returns this
      	// wrapper.
      	m_items = ((ListView)parent).Items;
      }
      
      public IEnumerator<ListViewItem> GetEnumerator() {
        return new TypedEnumerator(m_items.GetEnumerator());
      }

      IEnumerator IEnumerable.GetEnumerator() {
        return m_items.GetEnumerator();
      }

      public int Count {get {return m_items.Count;}}

      public void CopyTo(ListViewItem[] array, int index) {
      	m_items.CopyTo(array, index);
      }

      bool ICollection<ListViewItem>.IsReadOnly {
        get {return m_items.IsReadOnly;}
      }

      ListViewItem IList<ListViewItem>.this[int index] {
      	get {
      		return m_items[index];
      	}
        set {
      		m_items[index] = value;
        }
      }

      /// <summary>
      /// An index in range goes through Remove so the matching stored object goes too; any other
      /// index is passed on so the base collection reports it.
      /// </summary>
      public void RemoveAt(int index) {
        if (index >= 0 && index < m_items.Count) {
          Remove(m_items[index]);
          return;
        }
      	m_items.RemoveAt(index);
      }

      public void Insert(int index, object value) {
      	if (value is ListViewItem) {
      		Insert(index, (ListViewItem)value);
        }
      	else {
      		// A filtered-out object is still stored, so Reload can show it if the filter later
      		// accepts it.
      		if (filter == null || filter.Filter(value)) {
      			m_items.Insert(index, CreateItem(value));
      		}
      		m_objects.Insert(index, value);
      	}
      }

      public void Insert(int index, ListViewItem value) {
      	m_items.Insert(index, value);
      	// A row without a Tag adds no stored object.
      	if (value.Tag != null) {
      		m_objects.Insert(index, value.Tag);
      	}
      }
      
      public void Remove(object value) {
      	if (value is ListViewItem) {
      		Remove((ListViewItem)value);
      	}
      	else {
      		int index = IndexOf(value);
      		if (index >= 0) {
      			RemoveAt(index);
      		}
      	}
      }

      /// <summary>
      /// The first stored object matching the row's Tag is removed along with the row; the result
      /// is true whether or not anything matched.
      /// </summary>
      public bool Remove(ListViewItem value) {
        int index = IndexOfObject(value.Tag);
        if (index >= 0) {
          m_objects.RemoveAt(index);
        }
        m_items.Remove(value);
        return true;
      }
      
      public bool Contains(object value)
      {
      	return IndexOf(value) >= 0;
      }
      
      public bool Contains(ListViewItem value) {
      	return m_items.Contains(value);
      }

      public void Clear() {
      	m_items.Clear();
        m_objects.Clear(); 
      }

      /// <summary>
      /// Searches rows by Tag and returns a row index, so an object hidden by the filter gives -1
      /// and Remove(object) leaves it stored.
      /// </summary>
      public int IndexOf(object value) {
      	if (value is ListViewItem)
      		return IndexOf((ListViewItem)value);
      	int idx = 0;
      	foreach (ListViewItem item in m_items) {
      		if (equalityComparer.Compare(item.Tag, value) == 0)
      			return idx;
      		idx ++;
      	}
      	return -1;
      }

      public int IndexOf(ListViewItem value) {
      	return m_items.IndexOf(value);
      }
      
      void ICollection<ListViewItem>.Add(ListViewItem value) {
      	Add(value);
      }

      /// <summary>
      /// Returns null when the filter rejects the object; a ListViewItem passed here is shown
      /// without storing an object.
      /// </summary>
      public ListViewItem Add(object value) {
        ListViewItem li = null;
      	if (value is ListViewItem) {
      		li = (ListViewItem)value;
      	}
      	else {
          if (filter == null || filter.Filter(value)) {
            li = CreateItem(value);
          }
      	  m_objects.Add(value);
        }
        if (li != null)
          Add(li);
        return li;
      }
      
      public ListViewItem Add(ListViewItem value) {
      	m_items.Add(value);
      	return value;
      }

      int IndexOfObject(object value) {
      	int idx = 0;
      	foreach (object item in m_objects) {
      		if (equalityComparer.Compare(item, value) == 0)
      			return idx;
      		idx ++;
      	}
      	return -1;
      }

      ListViewItem CreateItem(object o) {
      	ListViewItem item = new ListViewItem();
      	UpdateItem(item, o);
      	return item;
      }
      
      /// <summary>
      /// Traits must be set before any object is added, or this throws.
      /// </summary>
      void UpdateItem(ListViewItem item, object o) {
      	if (traits == null) {
      		throw new ArgumentNullException ("traits", "Traits are not set");
        }
        try {
          traits.UpdateListItem(item, o);
        }
      	catch(Exception ex) {
      		// Any traits failure is rethrown naming the traits type, with the original as the
      		// inner exception.
      		throw new ApplicationException(String.Format("{0}.CreateListItem threw exception:\n{1}", traits.GetType().FullName, ex.Message), ex);
        }
  			item.Tag = o;
      }
      
      /// <summary>
      /// BeginUpdate and EndUpdate bracket the loop so the view redraws once, and finally runs
      /// EndUpdate even if an Add throws.
      /// </summary>
      public void AddRange(IEnumerable items) {
        m_parent.BeginUpdate();
      	try {
          foreach (object o in items) {
          	this.Add(o);
          }
        }
      	catch(Exception ex) {
      		throw ex;
      	}
      	finally {
      	  m_parent.EndUpdate();
      	}
      }

      public void RemoveRange(IEnumerable items) {
        m_parent.BeginUpdate();
      	try {
          foreach (object o in items) {
          	this.Remove(o);
          }
        }
      	catch(Exception ex) {
      		throw ex;
      	}
      	finally {
      	  m_parent.EndUpdate();
      	}
      }

      public ListViewItem this[int index] {
        get {
          return m_items[index];
        }
        set {
          m_items[index] = value;
        }
      }
      
      /// <summary>
      /// Refreshes the visible row matched by the comparer and puts o in the stored list at the
      /// same position, so an equal but new instance replaces the old one; the result tells whether
      /// a stored object matched. Example: with a comparer matching by id, Update(newObj with id 5)
      /// rewrites that row and sets both its Tag and the stored entry to newObj.
      /// </summary>
      public bool Update(object o) {
        int idxItem = this.IndexOf(o);
        int idxObject = this.IndexOfObject(o);
        if (idxItem >= 0) {
          UpdateItem(m_items[idxItem], o);
        }
        if (idxObject >= 0) {
        	m_objects.RemoveAt(idxObject);
        	m_objects.Insert(idxObject, o);
        	return true;
        }
        return false;
      }
      
    }

    /// <summary>
    /// Gives 0 for equal objects and 1 otherwise, so it serves only for equality tests, never for
    /// ordering.
    /// </summary>
    class StandardEqualityComparer : System.Collections.IComparer {
    	public int Compare(object x, object y) {
    		return object.Equals(x, y) ? 0 : 1;
    	}
    	public static StandardEqualityComparer instance = new StandardEqualityComparer();
    }
  }
  

  #region SortableObjectTraits
  
  /// <summary>
  /// Turns a typed row builder into ObjectListView traits and sorts rows by sub-item text, or, for
  /// the columns listed in m_customSortColumns, by the values GetObjectValue returns.
  /// </summary>
  public abstract class ObjectListViewTraits<T> : ObjectListView.ITraits, IComparer
  {
    protected int m_index;
    protected SortOrder m_way;
    protected int[] m_customSortColumns;
    protected SortableListView.TextComparer textComparer = new SortableListView.TextComparer();

    public abstract void UpdateListItem(ListViewItem item, T o);
    
    protected virtual IComparer<T> equalityComparer {get {return null;}}

    void ObjectListView.ITraits.UpdateListItem(ListViewItem item, object o)
    {
      UpdateListItem(item, (T)o);
    }

    public void SetSortingRules(int index, SortOrder way)
    {
      m_index = index;
      m_way = way;
      textComparer.SetSortingRules(index, way);
    }

    /// <summary>
    /// Both values must be IComparable against each other; a null on either side counts as equal.
    /// Example: values 3 and 7 give a negative result ascending and a positive one descending.
    /// </summary>
    int CustomCompare(object a, object b)
    {
      object left = GetObjectValue((T)((ListViewItem)a).Tag, m_index), right = GetObjectValue((T)((ListViewItem)b).Tag, m_index);
      if (left == null || right == null)
        return 0;
      return m_way == SortOrder.Ascending ? ((IComparable)left).CompareTo(right) : ((IComparable)right).CompareTo(left);
    }

    int System.Collections.IComparer.Compare(object a, object b)
    {
      return Compare((ListViewItem)a, (ListViewItem)b);
    }

    public virtual int Compare(ListViewItem a, ListViewItem b)
    {
      // Unsorted mode returns 1 for every pair, so no order is imposed.
      if (m_way == SortOrder.None)
        return 1;
      
      if (m_customSortColumns != null)
        foreach (int i in m_customSortColumns)
          if (i == m_index)
            return CustomCompare(a, b);
      return textComparer.Compare(a, b);
    }
    
    protected virtual object GetObjectValue(T o, int idx) {
    	return null;
    }
    
    IComparer ObjectListView.ITraits.equalityComparer {
    	get {
    		// The typed comparer is wrapped to take objects; null lets ObjectListView fall back to
    		// object.Equals.
    		return equalityComparer == null ? null : new ComparerProxy(equalityComparer);
    	}
    }
 
    class ComparerProxy : IComparer {
    	IComparer<T>  c;
    	public ComparerProxy(IComparer<T> c) {
    		if (c == null)
    			throw new ArgumentNullException();
    		this.c = c;
    	}
    	public int Compare(object a, object b) {
    		return c.Compare((T)a, (T)b);
    	}
    }
 

  }
  
  #endregion


}
