namespace DbHandlerLib.DbService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://tempuri.org/", ConfigurationName="DbService.MyDBServiceSoap")]
    public interface MyDBServiceSoap {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/DoExport", ReplyAction="*")]
        byte[] DoExport(string dbName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetDataTable", ReplyAction="*")]
        byte[] GetDataTable(string dbName, byte[] encSql);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetDataTableWithParameter", ReplyAction="*")]
        byte[] GetDataTableWithParameter(string dbName, byte[] encSql, DbHandlerLib.DbService.ArrayOfAnyType parList);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/Execute", ReplyAction="*")]
        int Execute(string dbName, byte[] encSql);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ExecuteWithParameter", ReplyAction="*")]
        int ExecuteWithParameter(string dbName, byte[] encSql, DbHandlerLib.DbService.ArrayOfAnyType parList);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/SaveNewRecord", ReplyAction="*")]
        void SaveNewRecord(string dbName, byte[] encXml);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/UpdateExistingRecord", ReplyAction="*")]
        void UpdateExistingRecord(string dbName, byte[] encXml);
    }
}
