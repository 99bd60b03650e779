// The tests share fixed loopback ports (SMTP 25, SNMP 161) and one database: run them one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
