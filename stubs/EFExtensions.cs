// Stand-in for the EFExtensions library (Microsoft.Data.Extensions), which NuGet does not serve:
// only the two members that src/ calls, over the stand-in ZentaRaEntities.
using System;
using System.Data;
using System.Data.Common;
using SoldeVex.ZentaRa.Product.Core.DataComponent;

namespace Microsoft.Data.Extensions
{
    public static class EFExtensions
    {
        /// <summary>
        /// Makes a command on the context's connection. Each given parameter's name and value
        /// become a parameter of that connection's provider.
        /// </summary>
        public static DbCommand CreateStoreCommand(this ZentaRaEntities context, string commandText, CommandType commandType, params object[] parameters)
        {
            DbCommand command = context.Connection.CreateCommand();
            command.CommandText = commandText;
            command.CommandType = commandType;
            foreach (DbParameter given in parameters)
            {
                DbParameter parameter = command.CreateParameter();
                parameter.ParameterName = given.ParameterName;
                parameter.Value = given.Value ?? DBNull.Value;
                command.Parameters.Add(parameter);
            }
            return command;
        }

        /// <summary>Opens the connection, and closes it again when the scope is disposed.</summary>
        public static IDisposable CreateConnectionScope(this DbConnection connection)
        {
            connection.Open();
            return new ConnectionScope(connection);
        }

        private sealed class ConnectionScope : IDisposable
        {
            private readonly DbConnection connection;

            public ConnectionScope(DbConnection connection)
            {
                this.connection = connection;
            }

            public void Dispose()
            {
                connection.Close();
            }
        }
    }
}
