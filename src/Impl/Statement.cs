/*
 * Runs plain SQL text through the shared base class, fixing the command type to Text and passing
 * each constructor's arguments on unchanged.
 */
using System.Data;
using NDO.Common;

namespace NDO.Impl
{
    public class Statement : AbstractStatement
    {
        /// <summary>
        /// Text means CommandText holds SQL rather than a procedure name.
        /// </summary>
        public override CommandType CommandType
        {
            get
            {
                return CommandType.Text;
            }
        }

        public Statement(IDbManager db)
            : base(db)
        {
        }

        public Statement(IDbManager db, string commandText)
            : base(db, commandText)
        {
        }

        public Statement(string connectionString)
            : base(connectionString)
        {
        }

        public Statement(string connectionString, string commandText)
            : base(connectionString, commandText)
        {
        }

        public Statement()
            : base()
        { }
    }
}
