/*
 * Flag values for CloudMe folder kinds, powers of two so they combine, with normal as zero.
 */
using System;
using CloudStorageService.Error;
using static CloudStorageService.Utils;
using CloudStorageService.Util;

namespace CloudStorageService.CloudMe
{
    [Flags]
    enum FolderType
    {
        normal = 0,
        root = 1,
        desktop = 2,
        documents = 4,
        trashcan = 8,
    }
}
