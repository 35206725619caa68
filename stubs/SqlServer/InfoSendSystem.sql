-- Sample InfoSendSystem database for the SQL Server stand-in (PostgreSQL): the tables and columns
-- that the SQL in src/ reads, the functions that it calls, and small sample content.

create table Channel (id int primary key, fatherId int not null, name text not null);
create table department (id int primary key, fatherId int not null, Name text not null, depth int not null);
create table document (
    id int primary key, title text not null, template text not null, StatusId int not null,
    pubtime timestamp, times timestamp, keywords text, deptId int, chanId int, chanName text,
    Field6 text, publisher text, CateGory text, ServerObject text);
create table Template01 (id int primary key, Field4 text, Field5 text, Field6 text);
create table Template05 (
    id int primary key, Field1 text, Field2 text, Field3 text, Field4 text, Field5 text, Field6 text,
    Field7 text, Field8 text, Field9 text, Field10 text, Field11 text, Field12 text, Field13 text,
    Field14 text, Field15 text, Field16 text, Field17 text);
create table documentaccessory (fatherid int not null, filename text, showname text, relpath text, edittype int not null);

-- T-SQL built-ins that the pages call.
create function year(timestamp) returns int language sql immutable as 'select extract(year from $1)::int';
create function isnull(anyelement, anyelement) returns anyelement language sql immutable as 'select coalesce($1, $2)';

-- The CMS's own functions: a channel's path from the root channel (1) down to it.
create schema dbo;
create function dbo.channelPath(channelId int) returns table (id int, name text, level int) language sql stable as $$
    with recursive path (id, fatherId, name, level) as (
        select id, fatherId, name, 0 from Channel where id = channelId
        union all
        select c.id, c.fatherId, c.name, p.level + 1 from Channel c join path p on c.id = p.fatherId)
    select id, name, level from path $$;
create function dbo.getFullChannelName(channelId int) returns text language sql stable as $$
    select string_agg(name, '>' order by level desc) from dbo.channelPath(channelId) $$;
create function dbo.getFullCateGory(channelId int) returns text language sql stable as $$
    select string_agg(name, '/' order by level desc) from dbo.channelPath(channelId) where id <> 1 $$;

insert into Channel values
    (1, 0, '政府信息公开目录'), (2, 1, '政府文件'), (3, 2, '通知'), (7, 3, '紧急通知'),
    (4, 1, '规划计划'), (6, 4, '年度计划'), (5, 1, '行政审批');
insert into department values (6, 0, '市政府办公室', 1), (8, 0, '市发展和改革委员会', 1), (9, 6, '综合科', 2);

-- 30 published yearly plans in channel 6 (under 4), every fifth of the sub-department 9.
insert into document
select i, '2026年度工作计划第' || i || '号', 'template01', 9, timestamp '2026-01-01' + i * interval '1 day',
       timestamp '2026-01-01' + i * interval '1 day', '计划,规划', case when i % 5 = 0 then 9 else 6 end, 6, '年度计划',
       'ZD-2026-' || lpad(i::text, 4, '0'), '市政府办公室', '规划计划', '规划'
from generate_series(1, 30) i;
insert into Template01 select i, '', '政办〔2026〕' || i || '号', '<p>计划正文 ' || i || '</p>' from generate_series(1, 30) i;

insert into document values
    (31, '关于做好节假日安排的通知', 'template01', 9, '2026-03-01', '2026-03-02', '节假日,安排', 9, 3, '通知', 'ZD-2026-0031', '综合科', '政府文件', '通知'),
    (32, '关于防汛工作的紧急通知', 'template01', 9, '2026-06-01', '1900-01-01', '防汛, 汛期,安全,应急,值班,通知,其他', 9, 7, '紧急通知', 'ZD-2026-0032', '综合科', '政府文件', '通知'),
    (33, '建设工程规划许可', 'Template05', 9, '2026-04-01', '2026-04-01', '规划,许可', 8, 5, '行政审批', 'SP-2026-0033', '', '行政审批', '审批'),
    (34, '公共服务事项许可', 'Template05', 9, '2026-04-02', '2026-04-02', '服务', 8, 5, '行政审批', 'SP-2026-0034', '', '行政审批', '审批'),
    (35, '其它事项许可', 'Template05', 9, '2026-04-03', '2026-04-03', '', 8, 5, '行政审批', 'SP-2026-0035', '', '行政审批', '审批'),
    (36, '许可办事指南（"一窗受理"）', 'template03', 9, '2026-04-04', '2026-04-04', '指南', 8, 5, '行政审批', 'SP-2026-0036', '', '行政审批', '其他'),
    (37, '未发布的许可事项', 'Template05', 1, '2026-04-05', '2026-04-05', '', 8, 5, '行政审批', 'SP-2026-0037', '', '行政审批', '审批');
insert into Template01 values
    (31, '', '政办〔2026〕31号', '<p>节假日安排如下。</p>'),
    (32, '', '政办〔2026〕32号', '<p>请做好<b>防汛</b>工作。</p>');
insert into documentaccessory values
    (32, 'plan.doc', '防汛预案', '/upload/', 0),
    (32, 'duty.xls', '', '/upload/', 0),
    (32, 'draft.doc', '内部草稿', '/upload/', 1);
insert into Template05 values
    (33, '建设工程规划许可证核发', '0', '1', 'GscApproveProject', 'GovApprove', 'instants', 'locale', '20个工作日', '10个工作日', '无',
     '<b>建设单位</b>', '市规划局', '市民中心二楼', '城乡规划法', '100元',
     '申请表#x#1#1份#1|营业执照&amp;副本#x#2#复印件1份#2||身份证#x#3#原件#1|委托书#x#4#如委托#2|坏记录#x#1',
     '建设工程规划许可证#建规〔2026〕1号#市规划局#三年|批复#政复〔2025〕2号#市政府#长期'),
    (34, '公共服务事项', '1', '0', 'Catalog', 'pubApprove', 'promise', 'unit', '', '', '', '', '', '', '', '', '', ''),
    (35, '其它事项', '', '', '', 'Other', '', '', '', '', '', '', '', '', '', '', '', ''),
    (37, '未发布事项', '0', '0', '', '', '', '', '', '', '', '', '', '', '', '', '', '');
