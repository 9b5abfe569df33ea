public partial class PersistManager
{
	public partial class EncounterMap
	{
		/// <summary>The analytics gathered over the map in progress, sent when it ends.</summary>
		public SpaceCatsAnalytics.MapAggregateAnalyticsData m_analyticsData;
	}
}
