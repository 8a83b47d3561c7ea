/*
 * Wraps an OleDbDataAdapter behind IDbDataAdapter and keeps a JetDbCommand wrapper for each of its
 * four commands. Commands can be set through the explicit interface properties, which accept a raw
 * OleDbCommand or a JetDbCommand, or through the typed public properties, which take only
 * JetDbCommand. Fill, Update, schema and mapping members delegate to the inner adapter, which
 * always holds the unwrapped OleDb commands.
 */
using System.Data.OleDb;
using System.Data;

namespace NDO.Jet
{
    public class JetDbDataAdapter : IDbDataAdapter
    {
        #region Jet Data Specific
        /// <summary>
        /// Wrappers returned by the typed properties, kept in step with the inner adapter by every
        /// setter in this class.
        /// </summary>
        JetDbCommand selectCommand;
        JetDbCommand deleteCommand;
        JetDbCommand updateCommand;
        JetDbCommand insertCommand;
        
        /// <summary>
        /// Creates its own empty OleDbDataAdapter.
        /// </summary>
        public JetDbDataAdapter()        
            : this(new OleDbDataAdapter())           
        {
        }

        private OleDbDataAdapter adp = null;

        public JetDbDataAdapter(OleDbDataAdapter adp)
        {
            this.adp = adp;
        }

        /// <summary>
        /// Exposes the inner adapter, whose DataTable and paged Fill overloads this class does not
        /// provide.
        /// </summary>
        internal OleDbDataAdapter DbDataAdapter
        {
            get { return adp; }
        }

        #region Explicit Interface Implementation
        /// <summary>
        /// The getter returns the inner OleDbCommand, not the wrapper. The setter wraps a raw
        /// OleDbCommand in a new JetDbCommand or unwraps a JetDbCommand; a value of any other type,
        /// null included, changes nothing.
        /// </summary>
        System.Data.IDbCommand IDbDataAdapter.SelectCommand
        {
            get
            {
                return this.adp.SelectCommand;
            }
            set
            {
                if (value is OleDbCommand)
                {
                    this.adp.SelectCommand = value as OleDbCommand;
                    // A fresh wrapper each time, so the typed SelectCommand getter returns a
                    // different object than before.
                    selectCommand = new JetDbCommand(value as OleDbCommand);
                }
                else if (value is JetDbCommand)
                {
                    selectCommand = value as JetDbCommand;
                    this.adp.SelectCommand = selectCommand.Command;
                }
            }
        }
        /// <summary>
        /// Same wrap-or-unwrap rules as SelectCommand.
        /// </summary>
        System.Data.IDbCommand IDbDataAdapter.UpdateCommand
        {
            get
            {
                return this.adp.UpdateCommand;
            }
            set
            {
                if (value is OleDbCommand)
                {
                    this.adp.UpdateCommand = value as OleDbCommand;
                    updateCommand = new JetDbCommand(value as OleDbCommand);
                }
                else if (value is JetDbCommand)
                {
                    updateCommand = value as JetDbCommand;
                    this.adp.UpdateCommand = updateCommand.Command;
                }
            }
        }
        /// <summary>
        /// Same wrap-or-unwrap rules as SelectCommand.
        /// </summary>
        System.Data.IDbCommand IDbDataAdapter.DeleteCommand
        {
            get
            {
                return this.adp.DeleteCommand;
            }
            set
            {
                if (value is OleDbCommand)
                {
                    this.adp.DeleteCommand = value as OleDbCommand;
                    deleteCommand = new JetDbCommand(value as OleDbCommand);
                }
                else if (value is JetDbCommand)
                {
                    deleteCommand = value as JetDbCommand;
                    this.adp.DeleteCommand = deleteCommand.Command;
                }
            }
        }
        /// <summary>
        /// Same wrap-or-unwrap rules as SelectCommand.
        /// </summary>
        System.Data.IDbCommand IDbDataAdapter.InsertCommand
        {
            get
            {
                return this.adp.InsertCommand;
            }
            set
            {
                if (value is OleDbCommand)
                {
                    this.adp.InsertCommand = value as OleDbCommand;
                    insertCommand = new JetDbCommand(value as OleDbCommand);
                }
                else if (value is JetDbCommand)
                {
                    insertCommand = value as JetDbCommand;
                    this.adp.InsertCommand = insertCommand.Command;
                }
            }
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Unlike the interface setter, null is accepted here and clears the inner adapter's
        /// command as well.
        /// </summary>
        public JetDbCommand SelectCommand
        {
            get
            {
                return selectCommand;
            }
            set
            {
                selectCommand = value;
                if (value != null)
                    this.adp.SelectCommand = value.Command;
                else
                    this.adp.SelectCommand = null;
            }
        }

        public JetDbCommand UpdateCommand
        {
            get
            {
                return updateCommand;
            }
            set
            {
                updateCommand = value;
                if (value != null)
                    this.adp.UpdateCommand = value.Command;
                else
                    this.adp.UpdateCommand = null;
            }
        }


        public JetDbCommand DeleteCommand
        {
            get
            {
                return deleteCommand;
            }
            set
            {
                deleteCommand = value;
                if (value != null)
                    this.adp.DeleteCommand = value.Command;
                else
                    this.adp.DeleteCommand = null;

            }
        }


        public JetDbCommand InsertCommand
        {
            get
            {
                return insertCommand;
            }
            set
            {
                insertCommand = value;
                if (value != null)
                    this.adp.InsertCommand = value.Command;
                else
                    this.adp.InsertCommand = null;
            }
        }

        #endregion

        #endregion

        #region Required Methods


       
        /// <summary>
        /// Delegates to the inner adapter, which opens and closes the connection itself if it finds
        /// it closed.
        /// </summary>
        public int Fill(System.Data.DataSet ds)
        {
            return adp.Fill(ds);
        }

        public System.Data.DataTable[] FillSchema(System.Data.DataSet ds, System.Data.SchemaType type)
        {
            return adp.FillSchema(ds, type);
        }

        public System.Data.IDataParameter[] GetFillParameters()
        {
            return adp.GetFillParameters();
        }

        /// <summary>
        /// Mapping and schema actions live on the inner adapter, so they also apply to fills made
        /// through DbDataAdapter.
        /// </summary>
        public System.Data.MissingMappingAction MissingMappingAction
        {
            get
            {
                return adp.MissingMappingAction;
            }
            set
            {
                adp.MissingMappingAction = value;
            }
        }

        public System.Data.MissingSchemaAction MissingSchemaAction
        {
            get
            {
                return adp.MissingSchemaAction;
            }
            set
            {
                adp.MissingSchemaAction = value;
            }
        }

        public System.Data.ITableMappingCollection TableMappings
        {
            get { return adp.TableMappings; }
        }

        /// <summary>
        /// Runs the inner adapter's insert, update and delete commands for changed rows, so a
        /// command must be set for each kind of change present.
        /// </summary>
        public int Update(System.Data.DataSet ds)
        {
            return adp.Update(ds);
        }
        #endregion
    }
}
