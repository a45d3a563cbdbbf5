/*
 * Pairs a piece of text with its kind: plain text, phone number, URI or email.
 */
using System;

namespace QUAROZO.Domain.Models.Messaging
{
    public class TextChunk
    {
        public enum ChunkType
        {
            Text,
            Phonenumber,
            Uri,
            Email
        }

        public ChunkType Type { get; set; }
        public string Text { get; set; }
    }
}
