if exists (select * from sysobjects where id = object_id(N'[{prefix}good]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [{prefix}good]
GO

if exists (select * from sysobjects where id = object_id(N'[{prefix}brand]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [{prefix}brand]
GO
