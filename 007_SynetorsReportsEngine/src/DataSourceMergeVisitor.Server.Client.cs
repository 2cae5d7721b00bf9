/*
 * Walks a report instance tree and restores chart series data from serialized byte arrays, the
 * only work it does, since every other item type's enter and leave methods are empty. Serialized
 * data is found by GUID, either in a dictionary supplied at construction or through an
 * ISerializedDataSourcesManager. The parameterless VisitEnter starts the walk through VisitedBase,
 * but only when a page was supplied. For each chart, the chart's data requirements string names
 * one data source id per series, in series order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Synetors.Reports.Engine;
using Synetors.Reports.Engine.Data;


namespace Synetors.Reports.Engine
{
    using Synetors.Reports.Instance;

    internal class DataSourceMergeVisitor : IReportItemVisitor
    {
        private readonly Page _page;
        private readonly IDictionary<Guid, byte[]> _serializedDataSources;
        private readonly ISerializedDataSourcesManager _serializedDataSourcesManager;

        /// <summary>
        /// Leaves _page null, so the parameterless VisitEnter walks nothing; only the manager is
        /// used for lookups.
        /// </summary>
        public DataSourceMergeVisitor(ISerializedDataSourcesManager serializedDataSourcesManager)
        {
            DataContract.NotNull(serializedDataSourcesManager, "serializedDataSourcesManager");

            _serializedDataSourcesManager = serializedDataSourcesManager;
        }

        public DataSourceMergeVisitor(IDictionary<Guid, byte[]> serializedDataSources)
        {
            DataContract.NotNull(serializedDataSources, "serializedDataSources");

            _serializedDataSources = serializedDataSources;
        }

        /// <summary>
        /// Chains to the dictionary constructor, so lookups use the dictionary.
        /// </summary>
        public DataSourceMergeVisitor(
            Page page,
            IDictionary<Guid, byte[]> serializedDataSources)
            : this(serializedDataSources)
        {
            DataContract.NotNull(page, "page");

            _page = page;
        }

        #region IReportItemVisitor Members

        /// <summary>
        /// Exposed for the visitor interface; the merge logic itself never reads it.
        /// </summary>
        public IReportItemVisitorCancelationProvider CancelationProvider { get; set; }

        public void VisitEnter(Fragment reportItem)
        {
        }

        public void VisitLeave(Fragment reportItem)
        {
        }

        public void VisitEnter(Page reportItem)
        {
        }

        public void VisitLeave(Page reportItem)
        {
        }

        public void VisitEnter(Section reportItem)
        {
        }

        public void VisitLeave(Section reportItem)
        {
        }

        public void VisitEnter(Label reportItem)
        {
        }

        public void VisitLeave(Label reportItem)
        {
        }

        public void VisitEnter(Table reportItem)
        {
        }

        public void VisitLeave(Table reportItem)
        {
        }

        public void VisitEnter(TableRecord reportItem)
        {
        }

        public void VisitLeave(TableRecord reportItem)
        {
        }

        public void VisitEnter(TableRecordField reportItem)
        {
        }

        public void VisitLeave(TableRecordField reportItem)
        {
        }

        public void VisitEnter(Image reportItem)
        {
        }

        public void VisitLeave(Image reportItem)
        {
        }

        public void VisitEnter(HorizontalLine reportItem)
        {
        }

        public void VisitLeave(HorizontalLine reportItem)
        {
        }

        public virtual void VisitEnter()
        {

            VisitedBase visitor = new VisitedBase(this);

            if (null != _page)
            {
                visitor.Accept(_page);
            }
        }

        public void VisitLeave()
        {
            
        }

        public void VisitEnter(Chart reportItem)
        {

            DataContract.NotNull(reportItem, "reportItem");

            // The string holds one entry per series separated by '#', and the text before the
            // first ';' of an entry is a GUID. For example, "idA;..#idB;.." gives series 0 the
            // data stored under idA and series 1 the data under idB.
            string dataRequirementsProperties = ReportItem.GetDataRequirementsProperties(reportItem);
            if(String.IsNullOrEmpty(dataRequirementsProperties))
                return;

            string[] allDataSouceKeys = dataRequirementsProperties.Split('#');

            int seriesCounter = 0;
            
            foreach (ChartSeries series in reportItem.ChartSeries)
            {
                // Entries are matched to series by position, so a chart with more series than
                // entries throws IndexOutOfRangeException.
                string seriesDataSourceValue = allDataSouceKeys[seriesCounter];
                string dataSourceId = seriesDataSourceValue.Split(';')[0];

                // new Guid throws FormatException if the id text is not a GUID.
                byte[] srcData = GetSerializedDataSourceHelper(new Guid(dataSourceId));
                // When no serialized data is found, the series keeps its current data source.
                if (srcData != null)
                {
                    IEnumerable deserializedDataSource = DataSourceSerializerHelper.Deserialize(srcData);
                    series.DataSource = deserializedDataSource;
                }

                seriesCounter++;
            }
        }

        public void VisitLeave(Chart reportItem)
        {
        }

        #endregion

        /// <summary>
        /// Each constructor sets only one of the dictionary and the manager, so only one of the
        /// lookups below applies.
        /// </summary>
        private byte[] GetSerializedDataSourceHelper(Guid serializedDataSourceId)
        {
            byte[] value = null;
            if (_serializedDataSources != null)
            {
                // An unknown id leaves the value null.
                _serializedDataSources.TryGetValue(serializedDataSourceId, out value);
            }

            if (_serializedDataSourcesManager != null)
            {
                value = _serializedDataSourcesManager.GetDataSource(serializedDataSourceId);
            }

            return value;
        }
    }        
}
