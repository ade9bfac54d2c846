// Stand-in for the Selnotor backend server (not available here): the employee time report, a
// one-page PDF written by hand that lists a user's time entries in a range and their total.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Selnotor.Shared.Contracts.API.Messages;

namespace SelnotorServer
{
    public static class Report
    {
        public static byte[] EmployeeTimeReport(Account account, List<TimeEntryType> types, DateTime from, DateTime to, List<TimeEntry> entries)
        {
            var culture = CultureInfo.GetCultureInfo("de-DE");
            var lines = new List<string>
            {
                $"Zeitnachweis {account.Information.Forename} {account.Information.Surename}",
                $"Zeitraum {from.ToString("d", culture)} - {to.ToString("d", culture)}",
                ""
            };
            lines.AddRange(entries.Select(entry =>
                $"{entry.StartTime.ToString("ddd dd.MM.yyyy HH:mm", culture)} - {entry.EndTime.ToString("HH:mm", culture)}  "
                + $"{types.FirstOrDefault(type => type.Id == entry.TypeId)?.Description}  {entry.Duration.ToString("0.00", culture)} h"));
            lines.Add("");
            lines.Add($"Summe {entries.Sum(entry => entry.Duration).ToString("0.00", culture)} h");
            return Pdf(lines);
        }

        /// <summary>
        /// Catalog, page tree, one A4 page in Helvetica (WinAnsi) with the lines top down, and the
        /// cross-reference table of the objects' byte offsets.
        /// </summary>
        private static byte[] Pdf(IEnumerable<string> lines)
        {
            var text = new StringBuilder("BT /F1 10 Tf 14 TL 50 800 Td\n");
            foreach (var line in lines)
            {
                text.Append('(').Append(line.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")).Append(") '\n");
            }
            text.Append("ET");
            var latin1 = Encoding.Latin1;
            var objects = new[]
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
                $"<< /Length {latin1.GetByteCount(text.ToString())} >>\nstream\n{text}\nendstream"
            };
            var pdf = new MemoryStream();
            void Write(string value) => pdf.Write(latin1.GetBytes(value));
            Write("%PDF-1.4\n");
            var offsets = new List<long>();
            for (var i = 0; i < objects.Length; i++)
            {
                offsets.Add(pdf.Position);
                Write($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
            }
            var xref = pdf.Position;
            Write($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
            offsets.ForEach(offset => Write($"{offset:D10} 00000 n \n"));
            Write($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            return pdf.ToArray();
        }
    }
}
