// Replacement of the Velrorex CRM web service for development and tests; not the real service.
// The records it keeps; data.json uses the same shapes with snake_case names.
using System;
using System.Collections.Generic;

namespace VelrorexServer
{
    public class User
    {
        public int Id { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string MfaToken { get; set; }
        public string RealName { get; set; }
        public string LangV2 { get; set; }
        public string Email { get; set; }
    }

    public class RelatedObject
    {
        public string Type { get; set; }
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public class Contact
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string Address { get; set; }
        public List<RelatedObject> Related { get; set; } = new List<RelatedObject>();
    }

    public class Template
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Subject { get; set; }
        public string Content { get; set; }
    }

    public class Device
    {
        public int UserId { get; set; }
        public string AccessKey { get; set; }
        public string DeviceName { get; set; }
    }

    public class TrackedMail
    {
        public int Id { get; set; }
        public string MessageId { get; set; }
        public string Subject { get; set; }
        public string Content { get; set; }
        public string Direction { get; set; }
        public string From { get; set; }
        public List<string> To { get; set; } = new List<string>();
        public string Date { get; set; }
        // "type-id" of the contact or related object the mail is linked to, e.g. "contact-1", "deal-1".
        public string LinkedObject { get; set; }
        public int UserId { get; set; }
    }

    public class Ticket
    {
        public int Id { get; set; }
        public string MessageId { get; set; }
        public string Email { get; set; }
        public int? ContactId { get; set; }
        public string Subject { get; set; }
        public string Content { get; set; }
        public int UserId { get; set; }
    }

    public class TaskItem
    {
        public int Id { get; set; }
        public string MessageId { get; set; }
        public string Email { get; set; }
        public int? ContactId { get; set; }
        public string Content { get; set; }
        public int UserId { get; set; }
    }

    public class ErrorReport
    {
        public DateTime Time { get; set; }
        public int UserId { get; set; }
        public string Message { get; set; }
        public string StackTrace { get; set; }
        public string AppVersion { get; set; }
        public string Breadcrumbs { get; set; }
    }

    public class Features
    {
        public bool Tickets { get; set; } = true;
        public bool Tasks { get; set; } = true;
    }

    // The content of data.json. Only users, contacts, unknown and templates are required.
    public class Data
    {
        public List<User> Users { get; set; } = new List<User>();
        public List<Contact> Contacts { get; set; } = new List<Contact>();
        public List<string> Unknown { get; set; } = new List<string>();
        public List<Template> Templates { get; set; } = new List<Template>();
        public Features Features { get; set; } = new Features();
        public List<TrackedMail> Tracked { get; set; } = new List<TrackedMail>();
        public List<Ticket> Tickets { get; set; } = new List<Ticket>();
        public List<TaskItem> Tasks { get; set; } = new List<TaskItem>();
    }
}
