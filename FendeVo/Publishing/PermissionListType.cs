/*
 * Six kinds of permission list: console, channel, content, module, data and role.
 */
using System;

namespace FendeVo.Publishing
{
    public enum PermissionListType
    {
        Console,
        Channel,
        Content,
        Module,
        Data,
        Role,
    }
}
