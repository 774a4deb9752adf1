// Stand-in for the Jet OLE DB provider: the data adapter, its row events and the command builder
// that writes INSERT, UPDATE and DELETE commands for it from the select's key information.
using System;
using System.Data;
using System.Data.Common;

namespace System.Data.OleDb
{
	public delegate void OleDbRowUpdatedEventHandler(object sender, OleDbRowUpdatedEventArgs e);

	public delegate void OleDbRowUpdatingEventHandler(object sender, OleDbRowUpdatingEventArgs e);

	public sealed class OleDbRowUpdatedEventArgs : RowUpdatedEventArgs
	{
		public OleDbRowUpdatedEventArgs(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
			: base(dataRow, command, statementType, tableMapping) { }
	}

	public sealed class OleDbRowUpdatingEventArgs : RowUpdatingEventArgs
	{
		public OleDbRowUpdatingEventArgs(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
			: base(dataRow, command, statementType, tableMapping) { }
	}

	public sealed class OleDbDataAdapter : DbDataAdapter, IDbDataAdapter
	{
		private OleDbCommand selectCommand, insertCommand, updateCommand, deleteCommand;

		public event OleDbRowUpdatedEventHandler RowUpdated;
		public event OleDbRowUpdatingEventHandler RowUpdating;

		public OleDbDataAdapter() { }

		public OleDbDataAdapter(OleDbCommand selectCommand)
		{
			this.selectCommand = selectCommand;
		}

		public OleDbDataAdapter(string selectCommandText, OleDbConnection selectConnection)
		{
			selectCommand = new OleDbCommand(selectCommandText, selectConnection);
		}

		public OleDbDataAdapter(string selectCommandText, string selectConnectionString)
		{
			selectCommand = new OleDbCommand(selectCommandText, new OleDbConnection(selectConnectionString));
		}

		public new OleDbCommand SelectCommand { get { return selectCommand; } set { selectCommand = value; } }
		public new OleDbCommand InsertCommand { get { return insertCommand; } set { insertCommand = value; } }
		public new OleDbCommand UpdateCommand { get { return updateCommand; } set { updateCommand = value; } }
		public new OleDbCommand DeleteCommand { get { return deleteCommand; } set { deleteCommand = value; } }

		IDbCommand IDbDataAdapter.SelectCommand { get { return selectCommand; } set { selectCommand = (OleDbCommand)value; } }
		IDbCommand IDbDataAdapter.InsertCommand { get { return insertCommand; } set { insertCommand = (OleDbCommand)value; } }
		IDbCommand IDbDataAdapter.UpdateCommand { get { return updateCommand; } set { updateCommand = (OleDbCommand)value; } }
		IDbCommand IDbDataAdapter.DeleteCommand { get { return deleteCommand; } set { deleteCommand = (OleDbCommand)value; } }

		protected override RowUpdatedEventArgs CreateRowUpdatedEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
		{
			return new OleDbRowUpdatedEventArgs(dataRow, command, statementType, tableMapping);
		}

		protected override RowUpdatingEventArgs CreateRowUpdatingEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
		{
			return new OleDbRowUpdatingEventArgs(dataRow, command, statementType, tableMapping);
		}

		protected override void OnRowUpdated(RowUpdatedEventArgs value)
		{
			if (RowUpdated != null && value is OleDbRowUpdatedEventArgs)
				RowUpdated(this, (OleDbRowUpdatedEventArgs)value);
			base.OnRowUpdated(value);
		}

		protected override void OnRowUpdating(RowUpdatingEventArgs value)
		{
			if (RowUpdating != null && value is OleDbRowUpdatingEventArgs)
				RowUpdating(this, (OleDbRowUpdatingEventArgs)value);
			base.OnRowUpdating(value);
		}
	}

	public sealed class OleDbCommandBuilder : DbCommandBuilder
	{
		/// <summary>
		/// The OleDb command builder defaults to CompareAllSearchableValues; with OverwriteChanges
		/// here, a generated update or delete does not detect other changes made to the row since
		/// it was read.
		/// </summary>
		public OleDbCommandBuilder()
		{
			QuotePrefix = "[";
			QuoteSuffix = "]";
			// Rows are found by their key alone.
			ConflictOption = ConflictOption.OverwriteChanges;
		}

		public OleDbCommandBuilder(OleDbDataAdapter adapter) : this()
		{
			DataAdapter = adapter;
		}

		public new OleDbDataAdapter DataAdapter
		{
			get { return (OleDbDataAdapter)base.DataAdapter; }
			set { base.DataAdapter = value; }
		}

		/// <summary>
		/// The OleDb command builder sets each parameter's type, precision and scale from the
		/// schema row here; this body leaves the parameters as created.
		/// </summary>
		protected override void ApplyParameterInfo(DbParameter parameter, DataRow datarow, StatementType statementType, bool whereClause) { }

		protected override string GetParameterName(int parameterOrdinal) { return "p" + parameterOrdinal; }
		protected override string GetParameterName(string parameterName) { return parameterName; }
		protected override string GetParameterPlaceholder(int parameterOrdinal) { return "?"; }

		private void RowUpdatingHandler(object sender, OleDbRowUpdatingEventArgs e)
		{
			base.RowUpdatingHandler(e);
		}

		protected override void SetRowUpdatingHandler(DbDataAdapter adapter)
		{
			OleDbDataAdapter a = (OleDbDataAdapter)adapter;
			if (a == base.DataAdapter)
				a.RowUpdating -= RowUpdatingHandler;
			else
				a.RowUpdating += RowUpdatingHandler;
		}
	}
}
