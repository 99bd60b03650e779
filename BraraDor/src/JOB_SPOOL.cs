/*
 * Holds one print job entry in public fields: printer address, document name, server, user login,
 * job id, page count, paper size, colour flag and print time. The full constructor copies each
 * argument into its field. _datePrinted is nullable, so a job without a known time keeps null. The
 * parameterless constructor leaves strings null, numbers 0 and _color false.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
namespace BraraDor
{
     public class JOB_SPOOL
    {
        public String _adress;
        public String _document;
        public Boolean _color;
        public String _server;
        public String _login;
        public Int32 _jobId;
        public Int32 _paginas;
        public DateTime? _datePrinted;
        public String _TamanhoPapel;
        public JOB_SPOOL(String adress, String document, bool color, String server, String login, Int32 jobId, Int32 paginas, DateTime? DatePrinted, String TamanhoPapel)
        {
            _color = color;
            _datePrinted = DatePrinted;
            _document = document;
            _adress = adress;
            _TamanhoPapel = TamanhoPapel;
            _jobId = jobId;
            _login = login;
            _paginas = paginas;
            _server = server;
        }
        public JOB_SPOOL() { }
    }
}
