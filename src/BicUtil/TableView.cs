using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using BicDB.Container;

namespace BicUtil.TableView
{
    /// <summary>
    /// Shows one cell per row of a table: copies of cellPrefab under content, one cellHeight
    /// apart, in row order. Scrolling moves content up by scrollDistance.
    /// </summary>
    public class TableView : MonoBehaviour
    {
        #region inspector
        [SerializeField] private GameObject cellPrefab;
        [SerializeField] private Transform content;
        [SerializeField] private float cellHeight;
        [SerializeField] private float viewHeight;
        #endregion inspector

        #region privateField
        private IEnumerable<IRecordContainer> source;
        private readonly List<TableViewCell> cells = new List<TableViewCell>();
        #endregion privateField

        #region Event
        /// <summary>Run by a cell's OnClickedButton(name) with the cell's row.</summary>
        public Dictionary<string, Action<IRecordContainer>> OnClickedActions = new Dictionary<string, Action<IRecordContainer>>();
        #endregion Event

        #region serviceAccessor
        public float scrollDistance
        {
            get
            {
                return content.localPosition.y;
            }
            set
            {
                content.localPosition = new Vector3(content.localPosition.x, value, content.localPosition.z);
            }
        }

        public float scrollableDistance
        {
            get
            {
                return Mathf.Max(0, cells.Count * cellHeight - viewHeight);
            }
        }
        #endregion serviceAccessor

        #region publicMethod
        /// <summary>Takes the table and shows its rows at once.</summary>
        public void SetDBSource<T>(ITableContainer<T> _table) where T : class, IRecordContainer
        {
            source = _table;
            ReloadData();
        }

        /// <summary>Replaces the cells with new ones for the rows as they are now.</summary>
        public void ReloadData()
        {
            foreach (var cell in cells)
            {
                cell.Unbind();
                Destroy(cell.gameObject);
            }
            cells.Clear();
            if (source == null)
            {
                return;
            }
            foreach (var row in source)
            {
                var cellObject = Instantiate(cellPrefab, content);
                cellObject.SetActive(true);
                cellObject.transform.localPosition = new Vector3(0, -cells.Count * cellHeight, 0);
                var cell = cellObject.GetComponent<TableViewCell>();
                cells.Add(cell);
                cell.Bind(this, row);
            }
        }
        #endregion publicMethod
    }

    /// <summary>
    /// Put on the cell prefab; OnSetData is joined in the prefab to the cell's view method
    /// (signature (IRecordContainer, string)) and runs on load and on each change of the row.
    /// </summary>
    public class TableViewCell : MonoBehaviour
    {
        #region Event
        public UnityEvent<IRecordContainer, string> OnSetData = new UnityEvent<IRecordContainer, string>();
        #endregion Event

        #region privateField
        private TableView tableView;
        private IRecordContainer row;
        #endregion privateField

        #region publicMethod
        public void OnClickedButton(string _name)
        {
            tableView.OnClickedActions[_name](row);
        }

        internal void Bind(TableView _tableView, IRecordContainer _row)
        {
            tableView = _tableView;
            row = _row;
            row.OnChangedValueActions += setView;
            setView(row, string.Empty);
        }

        internal void Unbind()
        {
            if (row != null)
            {
                row.OnChangedValueActions -= setView;
            }
        }
        #endregion publicMethod

        #region privateFunction
        private void setView(IRecordContainer _row, string _message)
        {
            OnSetData.Invoke(_row, _message);
        }
        #endregion privateFunction
    }
}
