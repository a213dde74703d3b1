insert into result values (1, 1, '0001', '2026-11-02 09:15', 'B1-01', 'Ivanov', 'NG'), (2, 1, '0002', '2026-11-02 09:20', 'B1-01', 'Ivanov', 'NG');
