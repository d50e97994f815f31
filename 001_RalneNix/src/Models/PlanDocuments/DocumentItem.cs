/*
 * Describes one plan document by id, title, type and date, and can also carry its file bytes, MIME
 * type and a download URL.
 */
using System;

namespace RalneNix.Models.PlanDocuments
{
    public class DocumentItem
    {
        public string Id { get; set; }

        public string Title { get; set; }
        
        public string DocumentType { get; set; }
        
        public DateTime Date { get; set; }
        
        public byte[] FileContent { get; set; }
        
        public string MimeType { get; set; }
        
        public string DownloadUrl { get; set; }
    }
}
