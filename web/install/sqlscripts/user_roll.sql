if exists (select * from sysobjects where id = object_id(N'[{prefix}coupon]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [{prefix}coupon]
GO

if exists (select * from sysobjects where id = object_id(N'[{prefix}activity]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [{prefix}activity]
GO

if exists (select * from sysobjects where id = object_id(N'[{prefix}shop]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [{prefix}shop]
GO

if exists (select * from sysobjects where id = object_id(N'[{prefix}Authorize]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [{prefix}Authorize]
GO

if exists (select * from sysobjects where id = object_id(N'[{prefix}pm]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [{prefix}pm]
GO

if exists (select * from sysobjects where id = object_id(N'[{prefix}tagged]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [{prefix}tagged]
GO

if exists (select * from sysobjects where id = object_id(N'[{prefix}intent]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [{prefix}intent]
GO

if exists (select * from sysobjects where id = object_id(N'[{prefix}board]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [{prefix}board]
GO

if exists (select * from sysobjects where id = object_id(N'[{prefix}groups]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [{prefix}groups]
GO

if exists (select * from sysobjects where id = object_id(N'[{prefix}friend]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [{prefix}friend]
GO

if exists (select * from sysobjects where id = object_id(N'[{prefix}favorite]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [{prefix}favorite]
GO

if exists (select * from sysobjects where id = object_id(N'[{prefix}enterprise]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [{prefix}enterprise]
GO

if exists (select * from sysobjects where id = object_id(N'[{prefix}userProfile]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [{prefix}userProfile]
GO
