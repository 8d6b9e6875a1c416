// Report categories (ReportDetail.m_category)
public enum Category
{
	Attack = 0,
	Aid = 1,
	Defence = 2,
}
