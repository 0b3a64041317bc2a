/*
 * Decodes a login token from the command-line arguments, validates it, and prints its shape check,
 * validity and user name.
 */
using System;
using MilaLia.Core.Ext;
using MilaLia.Core.Shared;

string login = InovarLoginManager.GetTokenFromQueryArgs(args);
InovarLoginManager.ValidationStatus status = InovarLoginManager.Validate(login, default(AppItem), "example", "example");
Console.WriteLine($"shape: {InovarLoginManager.IsTokenInovar(login)}, valid: {status.Valid}, user: {status.UserName}");
