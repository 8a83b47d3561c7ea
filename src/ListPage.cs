using System.Collections;

namespace NDO
{
	/// <summary>
	/// One page of a paged query and the number of rows of the whole query.
	/// </summary>
	public interface IPaginatedPage
	{
		IList Items { get; }
		long TotalRows { get; }
		int CurrentPageIndex { get; }
		int PageSize { get; }
	}

	public class ListPage : IPaginatedPage
	{
		private IList items;
		private long totalRows;
		private int currentPageIndex;
		private int pageSize;

		public ListPage(IList items, long totalRows, int currentPageIndex, int pageSize)
		{
			this.items = items;
			this.totalRows = totalRows;
			this.currentPageIndex = currentPageIndex;
			this.pageSize = pageSize;
		}

		public IList Items
		{
			get { return items; }
		}

		public long TotalRows
		{
			get { return totalRows; }
		}

		public int CurrentPageIndex
		{
			get { return currentPageIndex; }
		}

		public int PageSize
		{
			get { return pageSize; }
		}
	}
}
