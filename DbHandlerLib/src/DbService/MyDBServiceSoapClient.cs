namespace DbHandlerLib.DbService {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class MyDBServiceSoapClient : System.ServiceModel.ClientBase<DbHandlerLib.DbService.MyDBServiceSoap>, DbHandlerLib.DbService.MyDBServiceSoap {
        
        public MyDBServiceSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public byte[] DoExport(string dbName) {
            return base.Channel.DoExport(dbName);
        }
        
        public byte[] GetDataTable(string dbName, byte[] encSql) {
            return base.Channel.GetDataTable(dbName, encSql);
        }
        
        public byte[] GetDataTableWithParameter(string dbName, byte[] encSql, DbHandlerLib.DbService.ArrayOfAnyType parList) {
            return base.Channel.GetDataTableWithParameter(dbName, encSql, parList);
        }
        
        public int Execute(string dbName, byte[] encSql) {
            return base.Channel.Execute(dbName, encSql);
        }
        
        public int ExecuteWithParameter(string dbName, byte[] encSql, DbHandlerLib.DbService.ArrayOfAnyType parList) {
            return base.Channel.ExecuteWithParameter(dbName, encSql, parList);
        }
        
        public void SaveNewRecord(string dbName, byte[] encXml) {
            base.Channel.SaveNewRecord(dbName, encXml);
        }
        
        public void UpdateExistingRecord(string dbName, byte[] encXml) {
            base.Channel.UpdateExistingRecord(dbName, encXml);
        }
    }
}
